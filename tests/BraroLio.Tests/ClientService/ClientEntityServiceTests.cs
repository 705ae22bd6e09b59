/*
 * Checks the URLs the portal's client entity services build, using a recording HTTP client whose
 * Urls list keeps each address asked for. A query's fields become the query string on the entity's
 * route. An instance name is escaped into a single path segment. The event reader picks its route
 * from the org code. A query that fails validation throws before any request is made.
 */
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using FluentValidation;

namespace BraroLio.Tests.ClientService;

public class ClientEntityServiceTests
{
    [Fact]
    public async Task Lists_and_downloads_carry_the_query_on_the_entity_route()
    {
        var http = new RecordingHttpClient { Reply = null };
        var reports = new PortalReport(http, "ORG");

        await reports.ListAsync(new ReportQueryDto { PageSize = 50, ReportName = "Aged Debt" });
        await reports.DownLoadAsync(new ReportQueryDto(), "csv");
        await reports.DownLoadAsync(new ReportQueryDto(), " ");

        // PageNum=1 is sent even though it was never set, and a download sends PageSize=1000
        // without being asked. The space in "Aged Debt" becomes %20. A blank format such as " "
        // drops the format parameter altogether.
        Assert.Equal(
        [
            "api/org/ORG/report?PageNum=1&PageSize=50&ReportName=Aged%20Debt",
            "api/org/ORG/report/download?PageNum=1&PageSize=1000&format=csv",
            "api/org/ORG/report/download?PageNum=1&PageSize=1000"
        ], http.Urls);
    }

    [Fact]
    public async Task A_name_with_a_slash_stays_one_segment_of_the_instance_route()
    {
        var http = new RecordingHttpClient();

        await new PortalReport(http, "ORG")["Sales/2024"].DeleteAsync();

        // The slash is escaped as %2F, so the name does not split into two route segments.
        Assert.Equal(["api/org/ORG/report/Sales%2F2024"], http.Urls);
    }

    [Fact]
    public async Task One_event_is_read_where_its_list_is()
    {
        var http = new RecordingHttpClient();

        await new PortalCoreEventsOrg(http, "core")[5].DataAsync();
        await new PortalCoreEventsOrg(http, "ORG")[6].DataAsync();

        // The org code "core" reads from api/Core/Event, while any other code reads from
        // api/org/{org}/Event.
        Assert.Equal(["api/Core/Event/5", "api/org/ORG/Event/6"], http.Urls);
    }

    /// <summary>
    /// The three refused queries are a page number of zero, a page size of 1001 (one over the 1000
    /// that downloads send by default), and a download whose page size is zero.
    /// </summary>
    [Theory]
    [InlineData(true, 0, 10)]
    [InlineData(true, 1, 1001)]
    [InlineData(false, 1, 0)]
    public async Task A_bad_list_or_download_query_is_refused_before_anything_is_sent(bool list, int pageNum, int pageSize)
    {
        var http = new RecordingHttpClient();
        var reports = new PortalReport(http, "ORG");
        var query = new ReportQueryDto { PageNum = pageNum, PageSize = pageSize };

        await Assert.ThrowsAsync<ValidationException>(() => list ? reports.ListAsync(query) : reports.DownLoadAsync(query));
        // No URL is recorded, which shows validation runs before the request is sent.
        Assert.Empty(http.Urls);
    }
}
