/*
 * Shows one site's meter data as a chart and a table, and lets the user download the table as CSV.
 * Whenever parameters are set, or the metric selection changes, UpdateDataTimeOfUse rebuilds the
 * chart traces from per-day values and UpdateTable rebuilds the table from the raw rows, both
 * driven by the current _selectedMetric. The table is kept in _tableHeadings and _tableRows, which
 * DownloadGridDataAsync reads later, so a download reflects the last table built. Consumption and
 * generation are drawn as stacked bars and demand as lines on a second, right-hand axis.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.ConfigLib;
using Plotly.Blazor.LayoutLib.YAxisLib;
using Plotly.Blazor.Traces;
using Plotly.Blazor.Traces.ScatterLib;
using System.Globalization;
using System.Text;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.ViewModel.Chart;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Sites.Tabs;

[Authorize]
public partial class  SiteMeterData : MenuPageComponentBase
{
    [Inject] protected IJSRuntime JsRuntime { get; set; } = null!;
    [Parameter] public string Nmi { get; set; } = null!;
    [Parameter] public DataFrame DataFrame { get; set; } = null!;
    /// <summary>
    /// Start and end are used only to name the CSV file in DownloadGridDataAsync; no data is
    /// filtered by them here.
    /// </summary>
    [Parameter] public MudBlazor.DateRange DateRange { get; set; }
    [Parameter] public EventCallback<MudBlazor.DateRange> OnChangeDate { get; set; }
    [Parameter] public EventCallback<AggregationLevel> OnChangeAggregationLevel { get; set; }

    private PlotlyChart _chart = null!;
    private IList<ITrace> _data = null!;
    private readonly string _id = "usage-graph";
    /// <summary>
    /// Headings and rows are filled in the same column order by UpdateTable, so heading i labels
    /// the i-th cell of every row; both lists are cleared and refilled rather than replaced.
    /// </summary>
    private readonly List<string> _tableHeadings = [];
    private readonly List<List<string>> _tableRows = [];
    /// <summary>
    /// Starts with all six chart metrics selected; since not every entry begins with "Peak" or
    /// "OffPeak", the table initially keeps every row.
    /// </summary>
    private IEnumerable<string> _selectedMetric = ["Peak Consumption", "OffPeak Consumption", "Shoulder Consumption", "Generation", "Peak DemandKva", "OffPeak DemandKva"];

    private List<AlsalioButtonParameter> ButtonParameters { get; set; } = null!;
    
    protected override void OnInitialized()
    {
        // A single Download button, wired to the CSV export below.
        var downloadButton = new AlsalioButtonParameter()
                .WithButtonText("Download")
                .WithOnClickAsync(DownloadGridDataAsync)
                ;
        ButtonParameters = [downloadButton];
        base.OnInitialized();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JsRuntime.InvokeVoidAsync("elementAddClass", _id, ".modebar-container", "{ 'display': 'none' }");
            StateHasChanged();
        }
    }
    /// <summary>
    /// Runs on every parameter update, including each re-render of the parent, so both chart and
    /// table are rebuilt each time; nothing is rebuilt while Data is null.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (DataFrame?.Data != null)
        {
            UpdateDataTimeOfUse(DataFrame);
            UpdateTable(DataFrame);
        }
    }
    /// <summary>
    /// Serialises the current table as CSV in memory and hands the text to the download service:
    /// the first record holds the headings, then one record per table row, each field written as
    /// the string UpdateTable produced.
    /// </summary>
    private async Task DownloadGridDataAsync()
    {
        await using var memoryStream = new MemoryStream();
        await using var streamWriter = new StreamWriter(memoryStream);
        // Passing false for leaveOpen lets the CsvWriter dispose the StreamWriter along with
        // itself.
        await using var csvWriter = new CsvWriter(streamWriter, CultureInfo.InvariantCulture, false);

        var csvOptions = new TypeConverterOptions
        {
            Formats = ["dd/MM/yyyy"]
        };

        csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime>(csvOptions);
        csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(csvOptions);
        _tableHeadings.ForEach(h => { csvWriter.WriteField(h); });
        
        // Ends the heading record so the first data row starts on its own line.
        await csvWriter.NextRecordAsync();
        
        _tableRows.ForEach(rows =>
        {
            rows.ForEach(value => { csvWriter.WriteField(value); });
            csvWriter.NextRecord();
        });
        
        // Flushing pushes the buffered CSV text through the StreamWriter into memoryStream;
        // without it ToArray could return an incomplete file.
        await csvWriter.FlushAsync();
        memoryStream.Position = 0;

        // Start and end are written as yyyyMMdd, giving meter-data-<Nmi>-<start>-<end>.csv; a null
        // range or a missing end leaves that segment empty.
        var fileName = $@"meter-data-{Nmi}-{DateRange?.Start:yyyyMMdd}-{DateRange?.End:yyyyMMdd}.csv";

        // The bytes are decoded back to a string because the download call takes text plus an
        // encoding.
        var fileContent = Encoding.UTF8.GetString(memoryStream.ToArray());
        await BlazorDownloadFileService.DownloadFileFromText(fileName, fileContent, Encoding.UTF8, "text/csv", false);
    }
    /// <summary>
    /// Rebuilds the table in three steps: pick the columns to show, pick the rows allowed by the
    /// metric selection, then format each kept cell by its column type.
    /// </summary>
    private void UpdateTable(DataFrame dataFrame)
    {
        if (DataFrame?.Data != null && DataFrame?.DataColumns != null)
        {
            _tableRows.Clear();
            // Indexes of kept columns in frame order; both the cells and the headings are produced
            // by walking this list.
            var columnIndex = new List<int>();
            // ReadTime and TimeOfUse columns are always kept. Any other column is kept when one of
            // its type's names appears inside some selected metric string. For example, "Consumption"
            // (also named Main) matches a selection such as "Peak Consumption".
            for (var columnNo = 0; columnNo < dataFrame.DataColumns.Count; columnNo++)
            {
                var columnName = dataFrame.DataColumns[columnNo].DataColumnType.ToString();
                if (columnName == DataColumnType.ReadTime.ToString() ||
                    columnName == DataColumnType.TimeOfUse.ToString())
                {
                    columnIndex.Add(columnNo);
                }else if(_selectedMetric.Any(item => Enum.GetNames<DataColumnType>().Any(name => item.Contains(name) &&
                             Enum.Parse<DataColumnType>(name) == dataFrame.DataColumns[columnNo].DataColumnType)))
                {
                    columnIndex.Add(columnNo);
                }
            }
            
            var dataLists = new List<object[]>();
            
            // Row filtering looks at the value at position 2 of each row. When every selected
            // metric starts with "Peak", only rows whose value there is "0" are kept; when every
            // one starts with "OffPeak", only rows with "1"; otherwise the frame's own list is
            // used unfiltered. For example, ["Peak Consumption", "Peak DemandKva"] keeps only the
            // "0" rows. An empty selection makes All true, so it takes the first branch. Data must
            // be a List<object[]> for these casts to succeed.
            if (_selectedMetric.All(item => item.StartsWith("Peak")))
            {
                foreach (var metricData in (List<object[]>)dataFrame.Data)
                {
                    if (metricData[2] != null)
                    {
                        if (metricData[2]?.ToString() == "0")
                            dataLists.Add(metricData);
                    }
                }
            }
            else if(_selectedMetric.All(item => item.StartsWith("OffPeak")))
            {
                foreach (var metricData in (List<object[]>)dataFrame.Data)
                {
                    if (metricData[2] != null)
                    {
                        if(metricData[2]?.ToString() == "1")
                            dataLists.Add(metricData);
                    }
                }
            }else
                dataLists = (List<object[]>) DataFrame?.Data!;

            foreach (var rowData in dataLists)
            {
                List<string> tableRows = [];
                foreach (var columns in columnIndex)
                {
                    var data = rowData[columns];
                    // Cells are formatted by column type: read times are reparsed and written as
                    // yyyy-MM-dd HH:mm:ss, numeric columns are rounded to two decimals (1.456
                    // gives 1.46), and time-of-use values index into ValueNames, with "OffPeak"
                    // shown as "Off-Peak". Read quality looks up the parsed value (null counts as
                    // 0) in ValueLookup and shows the name at the same index, so lookup [10, 20]
                    // with value "20" gives ValueNames[1]; a value not in the lookup shows "No
                    // data", and a column without a lookup shows an empty string.
                    var convertedValue = dataFrame.DataColumns[columns].DataColumnType switch
                    {
                        DataColumnType.ReadTime => DateTime.Parse(data?.ToString()!).ToString("yyyy-MM-dd HH:mm:ss"),
                        DataColumnType.Main => Convert.ToDouble(data?.ToString()!).ToString("0.00"),
                        DataColumnType.TimeOfUse => DataFrame?.DataColumns[columns]?.ValueNames?[Convert.ToInt16(data?.ToString()!)] ==
                                                    "OffPeak"
                            ? "Off-Peak"
                            : DataFrame?.DataColumns[columns]?.ValueNames?[Convert.ToInt16(data?.ToString()!)],
                        DataColumnType.GeneralPurposeA => Convert.ToDouble(data?.ToString()!).ToString("0.00"),
                        DataColumnType.GeneralPurposeD => Convert.ToDouble(data?.ToString()!).ToString("0.00"),
                        DataColumnType.ReadQuality =>
                            DataFrame?.DataColumns[columns]?.ValueLookup is { } lookup
                                ? Array.IndexOf(lookup, int.Parse(data?.ToString() ?? "0")) >= 0
                                    ? dataFrame.DataColumns[columns].ValueNames?[
                                        Array.IndexOf(lookup, int.Parse(data?.ToString() ?? "0"))]
                                    : "No data"
                                : "",
                        _ => data.ToString()
                    };
                    
                    tableRows.Add(convertedValue);
                }
                
                _tableRows.Add(tableRows);
            }

            if (DataFrame?.DataColumns != null)
            {
                // Headings are rebuilt from the same columnIndex list, so each label sits above
                // its cells; a column type not listed here gets the generic "Heading".
                _tableHeadings.Clear();
                foreach (var columnNo in columnIndex)
                {
                    switch (dataFrame.DataColumns[columnNo].DataColumnType)
                    {
                        case DataColumnType.ReadTime:
                            _tableHeadings.Add("Reading time");
                            break;
                        case DataColumnType.Main:
                            _tableHeadings.Add("Consumption(kWh)");
                            break;
                        case DataColumnType.GeneralPurposeA:
                            _tableHeadings.Add("Generation(kWh)");
                            break;
                        case DataColumnType.TimeOfUse:
                            _tableHeadings.Add("Time of use");
                            break;
                        case DataColumnType.GeneralPurposeD:
                            _tableHeadings.Add("Demand(kVArh)");
                            break;
                        case DataColumnType.ReadQuality:
                            _tableHeadings.Add("Read Quality");
                            break;
                        default:
                            _tableHeadings.Add("Heading");
                            break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds the chart traces from per-day values returned by MeterDataHelper.GetGroupedMeterData:
    /// every series shares dayLabels as its x values, and one trace is added per selected metric,
    /// in selection order.
    /// </summary>
    private void UpdateDataTimeOfUse(DataFrame dataFrame)
    {
        var dayLabels = new List<object>();
        var peakConsumptionData = new List<object>();
        var offPeakConsumptionData = new List<object>();
        var shoulderConsumptionData = new List<object>();
        var peakDemandKvaData = new List<object>();
        var offPeakDemandKvaData = new List<object>();
        var generationValues = new List<object>();
        
        var groupedMeterData = MeterDataHelper.GetGroupedMeterData(dataFrame);
        foreach (var meterData in groupedMeterData)
        {
            dayLabels.Add(meterData.day);
            peakConsumptionData.Add(meterData.peakConsumption);
            offPeakConsumptionData.Add(meterData.offPeakConsumption);
            shoulderConsumptionData.Add(meterData.shoulderConsumption);
            peakDemandKvaData.Add(meterData.peakDemand);
            offPeakDemandKvaData.Add(meterData.offPeakDemand);
            
            // Daily generation is the sum of peak and off-peak generation only when both are
            // present; if either is null the day gets null, which Plotly draws as a missing bar
            // rather than zero.
            var totalValue = (meterData.peakGeneration is not null && meterData.offPeakGeneration is not null)
                ? meterData.peakGeneration + meterData.offPeakGeneration
                : (double?)null;
            
            generationValues.Add(totalValue);
        }
        
        _data = [];
        // Selection strings that match no case add no trace, so the chart shows exactly the known
        // metrics that are selected.
        foreach (var metric in _selectedMetric)
        {
            switch (metric)
            {
                case "Peak Consumption":
                    _data.Add(new Bar
                    {
                        X = dayLabels,
                        Y = peakConsumptionData,
                        Name = "Peak usage"
                    });
                    break;
                case "OffPeak Consumption":
                    _data.Add(new Bar
                    {
                        X = dayLabels,
                        Y = offPeakConsumptionData,
                        Name = "Off-peak usage",
                    });
                    break;
                case "Shoulder Consumption":
                    _data.Add(new Bar
                    {
                        X = dayLabels,
                        Y = shoulderConsumptionData,
                        Name = "Shoulder usage",
                    });
                    break;
                case "Generation":
                    _data.Add(new Bar
                    {
                        X = dayLabels,
                        Y = generationValues,
                        Name = "Generation",
                    });
                    break;
                // Demand series are lines bound to y2, the second axis in _layout, so their scale
                // is separate from the stacked bars.
                case "Peak DemandKva":
                    _data.Add(new Scatter
                    {
                        X = dayLabels,
                        Y = peakDemandKvaData,
                        Mode = ModeFlag.Lines,
                        Name = "Peak Demand",
                        YAxis = "y2",
                    });
                    break;
                case "OffPeak DemandKva":
                    _data.Add(new Scatter
                    {
                        X = dayLabels,
                        Y = offPeakDemandKvaData,
                        Mode = ModeFlag.Lines,
                        Name = "Off-peak Demand",
                        YAxis = "y2",
                    });
                    break;
            }
        }
        // StateHasChanged queues a re-render; React pushes the new _data to an already rendered
        // chart and is skipped while the chart reference is still null before the first render.
        StateHasChanged();
        _chart?.React();
    }
    private Config _config = new()
    {
        DisplayModeBar = DisplayModeBarEnum.True,
        Responsive = true,
    };

    /// <summary>
    /// Two y axes: the first holds the stacked bars, and the second overlays it on the right for
    /// traces that set YAxis to "y2".
    /// </summary>
    private Layout _layout = new()
    {
        BarMode = Plotly.Blazor.LayoutLib.BarModeEnum.Stack,
        Colorway = ChartViewModel.Colorway,
        YAxis =
        [
            new Plotly.Blazor.LayoutLib.YAxis(),
            new Plotly.Blazor.LayoutLib.YAxis()
            {
                Overlaying = "y1",
                Side = SideEnum.Right,
                Visible = true,
            }
        ]
    };

    /// <summary>
    /// Called when the user changes the metric selection; replacing _selectedMetric and rebuilding
    /// both views keeps the chart, the table and any later download in step with it.
    /// </summary>
    private void OnChangeMetricFilter(IEnumerable<string> selectedList)
    {
        _selectedMetric = selectedList;
        if (DataFrame?.Data != null)
        {
            UpdateDataTimeOfUse(DataFrame);
            UpdateTable(DataFrame);
        }
    }
}
