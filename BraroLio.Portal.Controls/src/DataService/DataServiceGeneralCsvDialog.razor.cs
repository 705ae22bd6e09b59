/*
 * Fetches CSV text from a data service chosen by provider name, parses it into a typed table and
 * shows it as a grid, with a download button and an optional date-range picker. OnInitializedAsync
 * copies the range and interval parameters into local state, then OnParametersSetAsync resolves
 * the service and runs LoadData. LoadData configures the service, reads the stream and passes the
 * text to ProcessBody, which fills _dataResult; the result is also stored in resultDictionary for
 * downloading. A new selection from the time-selector dialog updates that state and calls LoadData
 * again, and BuildRenderTree picks spinner, error, empty notice or grid from the resulting flags.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Globalization;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;
public class DataServiceGeneralCsvDialog : ComponentBase
{
    [Inject]
    public IClientDataServiceFactory ClientDataServiceFactory { get; set; }

    [Inject]
    protected IDialogService Dialog { get; set; }

    private IClientDataService ClientDataService { get; set; }

    private bool _isLoading;
    private DataResult _dataResult;
    private Stream _streamResult;
    /// <summary>
    /// Keyed by provider and account joined with a hyphen, e.g. provider "P" and account "42" give
    /// "P-42"; a reload for the same pair replaces the entry instead of adding one, so the download
    /// control sees one table per pair.
    /// </summary>
    Dictionary<string, DataResult> resultDictionary = new Dictionary<string, DataResult>();

    [Parameter]
    public string AccountNumber { get; set; }


    [Parameter]
    public string Values { get; set; }


    [Parameter]
    public string ChartId { get; set; }


    [Parameter, EditorRequired]
    public string OrgCode { get; set; }


    [Parameter, EditorRequired]
    public string ProviderName { get; set; }

    [Parameter]
    public ChartRenderOption RenderOption { get; set; }

    [Parameter]
    public bool EnableDateSelection { get; set; }

    [Parameter]
    public DateTime FromDate { get; set; }

    [Parameter]
    public DateTime ToDate { get; set; }

    [Parameter]
    public DateTimePeriods IntervalPeriod { get; set; }

    [Parameter]
    public int Interval { get; set; }

    public string ErrorMessage { get; set; }

    private DateRangeWithText _dateRangeWithText = new DateRangeWithText();
    private IntervalWithText _intervalWithText = new IntervalWithText();
    


    /// <summary>
    /// Runs after OnInitializedAsync and again on every later parameter update, so each update
    /// resolves the service afresh and refetches the data.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        ClientDataService = ClientDataServiceFactory.GetClientDataService(ProviderName);
        await LoadData();
        await base.OnParametersSetAsync();

    }
    int _minimumInterval{ get; set; }

    /// <summary>
    /// Seeds the local range and interval once from the parameters; after this they change only
    /// through OpenDateTimeDialog and LoadData.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        _dateRangeWithText.FromDate = FromDate;
        _dateRangeWithText.ToDate = ToDate;
        _intervalWithText.Period = IntervalPeriod;
        _intervalWithText.Interval = Interval;
        

        return base.OnInitializedAsync();
    }

    /// <summary>
    /// The branches inside the inner paper are checked in order: loading spinner, error message,
    /// empty result, then the grid. The empty check matches only when Data exists and holds no
    /// rows.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            if (EnableDateSelection)
            {
                // Rendered only when date selection is enabled; it floats right with a negative
                // top margin and a high z-index to sit over the dialog content, and a click runs
                // OpenDateTimeDialog.
                content.OpenComponent<MudButton>(2);
                content.AddComponentParameter(3, "Style", "float: right;margin-top: -50px;margin-right: 10vh; z-index: 999;");
                content.AddComponentParameter(4, "StartIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>");
                content.AddComponentParameter(5, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5z\"/>");
                content.AddComponentParameter(6, "Variant", Variant.Outlined);
                content.AddComponentParameter(7, "Color", Color.Primary);
                content.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDateTimeDialog));
                content.AddAttribute(9, "ChildContent", (RenderFragment)(button => button.AddContent(10, "Date range")));
                content.CloseComponent();
            }

            content.OpenElement(11, "div");
            content.AddAttribute(12, "style", "float: right;margin-top: -57px;margin-right: 4vh; z-index: 999;");
            // The download control always renders, receives the whole result dictionary and is
            // disabled while a reload runs; the file name joins provider, account and the current
            // UTC day as yyyyMMdd.
            content.OpenComponent<DownloadGraphData>(13);
            content.AddComponentParameter(14, "DataResult", resultDictionary);
            content.AddComponentParameter(15, "Disabled", _isLoading);
            content.AddComponentParameter(16, "FileName", $"{ProviderName}_{AccountNumber}_{DateTime.UtcNow:yyyyMMdd}");
            content.CloseComponent();
            content.CloseElement();

            content.OpenComponent<MudPaper>(18);
            content.AddComponentParameter(19, "Style", "margin:0 0 16px 0");
            content.AddComponentParameter(20, "Elevation", 0);
            content.AddAttribute(21, "ChildContent", (RenderFragment)(outerPaper =>
            {
                outerPaper.OpenComponent<MudPaper>(22);
                outerPaper.AddComponentParameter(23, "Elevation", 25);
                outerPaper.AddAttribute(24, "ChildContent", (RenderFragment)(innerPaper =>
                {
                    // _isLoading is set to true only in OpenDateTimeDialog, so the spinner appears
                    // during date-range reloads but not during the fetch started from
                    // OnParametersSetAsync.
                    if (_isLoading)
                    {
                        innerPaper.AddMarkupContent(25, "<div style=\"width: 100%\"><dotlottie-player src=\"https://lottie.host/009910a7-88f6-4a5f-aedb-b98bc8df970b/2DKk4oM87K.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 700px; height: 700px; margin: auto\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player></div>");
                    }
                    else if (!string.IsNullOrWhiteSpace(ErrorMessage))
                    {
                        innerPaper.OpenElement(26, "div");
                        innerPaper.AddAttribute(27, "style", "width:100%; min-height:700px; display:flex; align-items:center;justify-content:center");
                        innerPaper.OpenComponent<AlsalioErrorMessage>(28);
                        innerPaper.AddComponentParameter(29, "Message", ErrorMessage);
                        innerPaper.AddComponentParameter(30, "Size", AlsalioErrorMessage.ErrorSize.Small);
                        innerPaper.AddComponentParameter(31, "Visible", true);
                        innerPaper.CloseComponent();
                        innerPaper.CloseElement();
                    }
                    else if (_dataResult?.Data?.Count == 0)
                    {
                        innerPaper.AddMarkupContent(32, "<div style=\"width:100%; min-height:300px; display:flex; align-items:center;justify-content:center\"><div>No Records</div></div>");
                    }
                    else
                    {
                        innerPaper.OpenComponent<CsvGridComponent>(33);
                        innerPaper.AddComponentParameter(34, "DataResult", _dataResult);
                        innerPaper.AddComponentParameter(35, "Interval", _intervalWithText.Text);
                        innerPaper.CloseComponent();
                    }
                }));
                outerPaper.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Resets _dataResult and ErrorMessage, then copies account and values onto the service. Dates
    /// and resolution are set only when date selection is enabled: a passed range wins over the
    /// FromDate and ToDate parameters, and with no interval argument both the service resolution
    /// and _intervalWithText are reset from the IntervalPeriod and Interval parameters.
    /// </summary>
    async Task LoadData(DateRangeWithText period = null, IntervalWithText? interval = null)
    {
        try
        {
            _dataResult = new DataResult();
            ErrorMessage = null;
            ClientDataService.Account = AccountNumber;
            ClientDataService.Values = Values;
            if (EnableDateSelection)
            {
                DateTime fromDate = period?.FromDate ?? FromDate;
                DateTime toDate = period?.ToDate ?? ToDate;

                ClientDataService.FromDate = fromDate;
                ClientDataService.ToDate = toDate;

                if (interval == null)
                {
                    ClientDataService.ResolutionPeriod = IntervalPeriod;
                    ClientDataService.ResolutionSize = Interval;
                    _intervalWithText.Period = IntervalPeriod;
                    _intervalWithText.Interval = Interval;
                }
                else
                {
                    // This branch reads _intervalWithText rather than the argument;
                    // OpenDateTimeDialog has already stored the chosen interval there, so the
                    // argument only signals that a choice was made.
                    ClientDataService.ResolutionPeriod = _intervalWithText.Period;
                    ClientDataService.ResolutionSize = _intervalWithText.Interval;
                }
            }

            Console.WriteLine("call");
            _streamResult = await ClientDataService.GetDataCsvAsync(OrgCode);
            // Disposing the reader also disposes the stream returned by the service.
            using (StreamReader reader = new StreamReader(_streamResult))
            {
                var result = await reader.ReadToEndAsync();
                var status = ProcessBody(result, _dataResult);

                // A parse failure replaces the exception text ProcessBody stored in ErrorMessage
                // with this general message, and the dictionary keeps its previous entry for this
                // key.
                if (!status)
                {
                    ErrorMessage = "Error occurred while fetching the data";
                    return;
                }
                if (resultDictionary.ContainsKey(ProviderName + "-" + AccountNumber))
                    resultDictionary[ProviderName + "-" + AccountNumber] = _dataResult;
                else
                    resultDictionary.Add(ProviderName + "-" + AccountNumber, _dataResult);
                
                Console.WriteLine($"completed Error={_dataResult?.Error??true}  Rows={_dataResult?.Rows}");
            }
        }
        catch (Exception ex)
        {

            // Fetch and read failures show their own message; the finally block clears _isLoading
            // on every path, including the early return above.
            ErrorMessage = ex.Message;
        }
        finally
        {
            _isLoading = false;
        }
    }


    /// <summary>
    /// Parses CSV text with the invariant culture, taking the first record as the header row. It
    /// returns true with nothing added for an empty body and false with ErrorMessage set on any
    /// exception. Example: a header line plus three data lines yields one column per header cell
    /// and Rows set to 3.
    /// </summary>
    bool ProcessBody(string? body, DataResult result)
    {
        try
        {
            var reader = new StringReader(body);

            var csv = new CsvHelper.CsvReader(reader, CultureInfo.InvariantCulture, false);

            // Read must succeed before ReadHeader can take that first record as the header; an
            // empty body stops here.
            if (!csv.Read())
            {
                result = new DataResult();
                return true;
            }

            csv.ReadHeader();

            foreach (var column in csv.HeaderRecord)
            {

                result.Columns.Add(new Model.Models.DataServices.DataColumn(column));
            }
            // Determine the column index of the "AccountNumber" column in the CSV header
            int accountNumberIndex = result.Columns.IndexOf(new Model.Models.DataServices.DataColumn("AccountNumber"));

            // r counts data rows and doubles as the row index into result.Data, since each pass of
            // the loop appends exactly one row.
            int r = 0;
            while (csv.Read())
            {
                // Each row is sized to the header, so extra cells in a line are ignored and
                // missing trailing cells stay null.
                result.Data.Add(new object[result.Columns.Count]);

                for (int c = 0; c < csv.ColumnCount && c < result.Columns.Count; c++)
                {
                    var value = csv.GetField(c);

                    if (string.IsNullOrEmpty(value))
                    {
                        result.Data[r][c] = null;
                    }
                    else
                    {
                        value = value.Trim();
                        // The AccountNumber column is always kept as text, so a value such as
                        // "00123" keeps its leading zeros instead of becoming the decimal 123. If
                        // no column matches that name, no cell takes this path.
                        if (c == accountNumberIndex)
                        {
                            result.Columns[c].Format = "string";
                            result.Data[r][c] = value;
                        }

                        else if (decimal.TryParse(value, out decimal decimalValue))
                        {
                            // The first typed value in a column fixes its Format; later cells of
                            // another type keep their own value type but do not change the label,
                            // e.g. a column starting with 5 stays "decimal" even if a later cell
                            // is text.
                            if (string.IsNullOrEmpty(result.Columns[c].Format))
                                result.Columns[c].Format = "decimal";

                            result.Data[r][c] = decimalValue;
                        }
                        else if (DateTime.TryParse(value, CultureInfo.InvariantCulture, out DateTime dateValue))
                        {
                            // Decimal is tried first, with the current culture, so a purely
                            // numeric cell never reaches this invariant-culture date parse.
                            if (string.IsNullOrEmpty(result.Columns[c].Format))
                                result.Columns[c].Format = "DateTime";
                            result.Data[r][c] = dateValue;
                        }
                        else
                            result.Data[r][c] = value;
                    }
                }

                r++;
            }

            // Rows equals the number of data lines read, excluding the header.
            result.Rows = r;
            return true;
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            Console.WriteLine(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Opens the time selector seeded with the current range, its text and the minimum interval;
    /// the interval is passed only when it is valid. A cancel or a result of another type returns
    /// without reloading.
    /// </summary>
    async Task OpenDateTimeDialog()
    {
        DialogOptions options = new()
        {
            CloseOnEscapeKey = true,
            Position = DialogPosition.Center,
            NoHeader = true,
        };

        var parameters = new DialogParameters<DataServiceTimeSelectorDialog>();
        parameters.Add(x => x.FromDate, _dateRangeWithText.FromDate);
        parameters.Add(x => x.ToDate, _dateRangeWithText.ToDate);
        parameters.Add(x => x.Duration, _dateRangeWithText.Text);
        parameters.Add(x => x.MinimumIntervalPeriod, _minimumInterval);
        if (_intervalWithText.IsValid())
        {
            parameters.Add(x => x.Interval, _intervalWithText.Interval);
            parameters.Add(x => x.Period, _intervalWithText.Period);
        }

        var dialog = await Dialog?.ShowAsync<DataServiceTimeSelectorDialog>("", parameters, options);

        var dialogResult = await dialog.Result;
        if (dialogResult.Canceled) return;
        var result = dialogResult.Data as DataServiceTimeSelectorDialog.DateTimeSelectionResult;

        if (result == null) return;

        // The spinner flag is set and a render requested before the fetch, so the loading view is
        // shown while LoadData awaits.
        _isLoading = true;
        StateHasChanged();

        if (_intervalWithText != result.IntervalWithText || _dateRangeWithText != result?.DateRangeWithText)
        {

            // Invalid parts of the selection are dropped, keeping the previous range or interval
            // for the reload.
            if (result.DateRangeWithText.IsValid())
                _dateRangeWithText = result.DateRangeWithText;

            if (result.IntervalWithText.IsValid())
                _intervalWithText = result.IntervalWithText;

            await LoadData(_dateRangeWithText, _intervalWithText);


        }
    }


}
