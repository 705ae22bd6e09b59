using System.Net;
using System.Net.Http.Json;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Tests.Server;

/// <summary>
/// The data services through the server (<see cref="PortalApp"/>). Their databases are SQL Server's
/// (the connection-string settings point at this machine, where none runs), so a registered provider's
/// answer names the connection failure in its notes.
/// </summary>
public class DataServiceTests(PortalApp app) : IClassFixture<PortalApp>
{
    [Fact]
    public async Task DataRequestsAnswerTheSqlServerConnectionFailureInTheirNotes()
    {
        var client = app.Admin();

        var queried = await client.GetFromJsonAsync<DataResult>(
            "api/org/demo/data/IntervalMeterData/?Account=A1&FromDate=2025-01-01&ToDate=2025-01-31&Period=Days&Size=1");
        var posted = await (await client.PostAsJsonAsync("api/org/demo/data/SettlementData/?Category=settlementDateTime&Values=KWh",
            new List<string>())).Content.ReadFromJsonAsync<DataResult>();

        Assert.All([queried!, posted!], result =>
        {
            Assert.True(result.Error);
            Assert.Contains(result.Notes, note => note.Type == "Error" && note.Text.Contains("SQL Server"));
        });
    }

    [Fact]
    public async Task AProviderNameThatIsNotRegisteredIsRefused()
    {
        var response = await app.Admin().GetAsync("api/org/demo/data/NoSuchProvider/?Account=A1");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }
}
