using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.DataServices;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The data services (Portal.Client.Service's ClientDataService and RemoteDataService, not IService):
/// api/org/{org}/data/{provider}/ with the request's query string as the provider's parameters.
/// A provider's own failures (and refusals of its security check) come back in the result's Notes;
/// a name that is not registered is refused.
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/data")]
public class DataController(DataServices dataServices) : PortalControllerBase
{
    [HttpGet("{provider}")]
    public async Task<DataResult> Get(string org, string provider) => (await Run(org, provider, null)).result;

    [HttpGet("{provider}/csv")]
    public async Task<FileStreamResult> Csv(string org, string provider)
    {
        var (service, result) = await Run(org, provider, null);
        if (service is null) throw new AlsalioNotFoundException(result.Notes.Last().Text);
        return File(service.ExportAsCsv(result), "text/csv", $"{provider}.csv");
    }

    [HttpPost("{service}")]
    public async Task<DataResult> Post(string org, string service, List<string> accounts) =>
        (await Run(org, service, accounts)).result;

    private async Task<(DataService? service, DataResult result)> Run(string org, string name, List<string>? accounts)
    {
        if (dataServices.Unavailable.TryGetValue(name, out var reason))
            return (null, new DataResult { Error = true, Notes = [new DataNote("Error", $"Data service {name} is not available: {reason}")] });
        if (!dataServices.Register.GetDataServices(org).Contains(name.ToLowerInvariant()))
            throw new AlsalioNotFoundException($"Data service {name} is not registered");
        var service = dataServices.Register.Service(org, name, Request.Query, accounts);
        return (service, await service.GetData());
    }
}
