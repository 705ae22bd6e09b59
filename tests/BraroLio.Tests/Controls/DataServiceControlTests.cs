/*
 * Renders the data service control with both data services replaced by recorders that log each
 * call's method and arguments, and checks the GetData queries the consumption view sends. A second
 * test feeds GetHeatMap two hourly readings on each of two days and checks that rows are dates and
 * cells are readings, whether the dates come as DateTime or as text.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using MudBlazor.Services;
using Plotly.Blazor.Traces;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Controls.DataService;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Tests.Controls;

public class DataServiceControlTests
{
    [Fact]
    public async Task The_view_runs_its_queries_for_the_account_it_is_opened_on()
    {
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Matching every module lets each JS module import the control makes succeed in loose
        // mode.
        ctx.JSInterop.SetupModule(_ => true);
        ctx.Services.AddMudServices();
        var calls = new List<(string Method, object?[]? Args)>();
        // Both services log into the one calls list, so their order and arguments can be read
        // together.
        ctx.Services.AddSingleton(ApiRecorder.Create<IRemoteDataService>(calls));
        ctx.Services.AddSingleton(ApiRecorder.Create<IStaticDataService>(calls));
        var config = DataViewConfigurations.Consumption("ACC-1", "SITE-1");

        ctx.Render<AlsalioDataServiceControl>(p => p
            .Add(c => c.Config, config).Add(c => c.OrgCode, "ORG").Add(c => c.AccountPath, "PARENT/ACC-1").Add(c => c.ShowToolBar, false));

        // Only GetData calls are kept; the consumption view sends two, one for each series.
        var sent = calls.Where(c => c.Method == nameof(IRemoteDataService.GetData)).ToList();
        Assert.Equal(2, sent.Count);
        // Argument 0 is the org code, 1 the provider name and 2 the query pairs.
        Assert.All(sent, call => Assert.Equal(("ORG", "IntervalMeterData"), ((string)call.Args![0]!, (string)call.Args[1]!)));
        var queries = sent.Select(call => ((IEnumerable<KeyValuePair<string, StringValues>>)call.Args![2]!).ToDictionary(a => a.Key, a => a.Value.ToString())).ToList();
        // The query carries the account ACC-1, not the whole path PARENT/ACC-1.
        Assert.All(queries, query => Assert.Equal("ACC-1", query["account"]));
        Assert.Equal(["Consumption (E)", "Generation (B)"], queries.Select(query => query["values"]).Order());
    }

    [Fact]
    public void The_heat_map_shows_each_day_on_the_row_of_its_date()
    {
        var result = new DataResult
        {
            Columns = [new("ReadDateTime"), new("Series"), new("Consumption (E)")],
            Data =
            [
                [new DateTime(2024, 1, 1, 0, 0, 0), "E1", 10],
                [new DateTime(2024, 1, 1, 1, 0, 0), "E1", 10],
                [new DateTime(2024, 1, 2, 0, 0, 0), "E1", 50],
                [new DateTime(2024, 1, 2, 1, 0, 0), "E1", 50],
            ],
        };

        var heatMap = (HeatMap)result.GetHeatMap().traces.Single();

        // Each day is one row, labelled with its date as yyyy-MM-dd.
        Assert.Equal(["2024-01-01", "2024-01-02"], heatMap.Y);
        // The first cell of each row holds that day's 00:00 reading, 10 for 1 January and 50 for 2
        // January; the cast shows the cells are stored as decimals although the data gave ints.
        Assert.Equal([10m, 50m], heatMap.Z.Cast<List<object>>().Select(row => (decimal)row[0]));

        // The same days given as text, in the form the data service writes its dates.
        var fromText = new DataResult
        {
            Columns = [new("ReadDateTime"), new("Series"), new("Consumption (E)")],
            Data = result.Data.Select(row => new object?[] { ((DateTime)row[0]!).ToString("yyyy-MM-dd HH:mm:ss"), row[1], row[2] }).ToList(),
        };
        Assert.Equal(heatMap.Y, ((HeatMap)fromText.GetHeatMap().traces.Single()).Y);
    }
}
