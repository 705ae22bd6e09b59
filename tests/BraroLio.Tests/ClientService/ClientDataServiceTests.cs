/*
 * Drives the client data services against the recording HTTP fake. A valid interval query becomes
 * one GET whose query string carries the escaped account, dates as yyyy-MM-dd, the period and
 * Size=30, although no size was set. An inverted date range, a size the period refuses, or a blank
 * account for the SQL service each come back as an error note, and nothing is sent.
 */
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Tests.ClientService;

public class ClientDataServiceTests
{
    [Fact]
    public async Task Interval_data_is_asked_for_with_the_set_values_as_query()
    {
        var http = new RecordingHttpClient { Reply = new DataResult() };
        var service = new ClientDataService(http)
        {
            ProviderName = "IntervalMeterData", Account = "A 1",
            FromDate = new DateTime(2024, 1, 1), ToDate = new DateTime(2024, 1, 31),
            ResolutionPeriod = DateTimePeriods.Minutes
        };

        var result = await service.GetDataAsync("ORG");

        Assert.False(result.Error);
        // The space in "A 1" goes out as %20.
        Assert.Equal($"api/org/ORG/data/IntervalMeterData/?Account=A%201&FromDate=2024-01-01&ToDate=2024-01-31&Period={DateTimePeriods.Minutes}&Size=30",
            Assert.Single(http.Urls));
    }

    /// <summary>
    /// First row: ToDate is 2023-12-01 less one day, 2023-11-30, which is before FromDate. Second
    /// row: ToDate is 2024-01-31, a valid range, so only the size of 7 with a minutes period is
    /// refused.
    /// </summary>
    [Theory]
    [InlineData(2023, 12, DateTimePeriods.Days, 1, "FromDate must be before ToDate")]
    [InlineData(2024, 2, DateTimePeriods.Minutes, 7, "Resolution Size must be")]
    public async Task A_bad_query_comes_back_as_an_error_without_a_request(int toYear, int toMonth, DateTimePeriods period, int size, string error)
    {
        var http = new RecordingHttpClient();
        var service = new ClientDataService(http)
        {
            ProviderName = "IntervalMeterData", FromDate = new DateTime(2024, 1, 1),
            ToDate = new DateTime(toYear, toMonth, 1).AddDays(-1), ResolutionPeriod = period, ResolutionSize = size
        };

        var result = await service.GetDataAsync("ORG");

        Assert.True(result.Error);
        Assert.StartsWith(error, result.Notes.Single(n => n.Type == "Error").Text);
        // The CSV download is refused on the same check and returns Stream.Null without a request.
        Assert.Same(Stream.Null, await service.GetDataCsvAsync("ORG"));
        Assert.Empty(http.Urls);
    }

    [Fact]
    public async Task Sql_data_needs_an_account_before_anything_is_sent()
    {
        var http = new RecordingHttpClient();
        // An account of a single space counts as missing.
        var service = new GeneralSqlClientDataService(http) { ProviderName = "LifeSupport", Account = " " };

        var result = await service.GetDataAsync("ORG");

        Assert.True(result.Error);
        Assert.Equal("Account is required", result.Notes.Single(n => n.Type == "Error").Text);
        Assert.Empty(http.Urls);
    }
}
