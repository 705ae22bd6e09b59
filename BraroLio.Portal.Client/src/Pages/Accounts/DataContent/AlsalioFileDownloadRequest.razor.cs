/*
 * Renders a three-step file-download workflow for one account, with a status grid of that
 * account's earlier requests below it. Step 1 takes a date range, either from a picker or from a
 * dialog that also sets an interval, and lets FileRequestData validate or submit a job through the
 * org service API. Validation only fills in an estimated duration, while a submit that returns a
 * non-negative id moves to that job. A timer ticking every two seconds polls the current job while
 * on step 2 and, from the job's status, moves to step 3 (download token and file name) or back to
 * step 1. The status list is reloaded on initialization, on each parameter set, and after a
 * submit, a completion or a cancel, and its rows can reopen processing or completed jobs.
 */
using System.Linq.Expressions;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.DataService;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Client.Pages.Accounts.DataContent;

/// <summary>
/// Blazor's authorization only renders this component for an authorized user. Most of its state is
/// private fields that the render methods read and the async handlers change before calling
/// StateHasChanged.
/// </summary>
[Authorize]
public class AlsalioFileDownloadRequest : ComponentBase, IDisposable
{
    private static string _estimateTime = string.Empty;

    /// <summary>
    /// SVG markup used as the start icon of the "Date range" button in interval mode.
    /// </summary>
    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>";
    /// <summary>
    /// SVG markup used as the end icon of the same button.
    /// </summary>
    private const string ArrowDropDownIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5z\"/>";

    /// <summary>
    /// Passed straight through to FileRequestData to show or hide its recreate toggle.
    /// </summary>
    [Parameter]
    public bool IsShowReCreateToggle { get; set; }

    [Inject]
    public NavigationManager NavigationManager { get; set; }

    [Inject]
    public PortalClipboardService ClipboardService { get; set; }

    [Inject] protected IDialogService Dialog { get; set; }
    /// <summary>
    /// When true, the date range comes from DataServiceTimeSelectorDialog and carries an interval;
    /// when false, a plain MudDateRangePicker is shown.
    /// </summary>
    [Parameter] public bool DateRangeWithInterval { get; set; } = false;
    /// <summary>
    /// FromDate, ToDate, Interval and IntervalPeriod are read only in OnInitializedAsync to seed
    /// the dialog state, and only when DateRangeWithInterval is true.
    /// </summary>
    [Parameter] public DateTime FromDate { get; set; }
    [Parameter] public DateTime ToDate { get; set; }
    [Parameter] public DateTimePeriods IntervalPeriod { get; set; }
    /// <summary>
    /// Sent only with the DetailUsageDataCSV submit request.
    /// </summary>
    [Parameter] public string Values { get; set; }
    [Parameter] public int Interval { get; set; }
    
    /// <summary>
    /// Picks which create endpoint is called and filters the status list to this type.
    /// </summary>
    [Parameter] public FileRequestType RequestType { get; set; } = FileRequestType.File;
    /// <summary>
    /// Awaited once in OnInitializedAsync. When it is null, both async lifecycle methods return
    /// early, so no service is loaded and no list is fetched.
    /// </summary>
    [CascadingParameter] public Task<OrgService?> OrgServiceProvider { get; set; }

    [Parameter] public string AccountNumber { get; set; }

    /// <summary>
    /// Text-bearing date range shown to and returned from the time selector dialog; a valid result
    /// is copied into _dateRange.
    /// </summary>
    private DateRangeWithText _dateRangeWithText = new();
    private IntervalWithText _intervalWithText;
    /// <summary>
    /// Passed to the dialog as MinimumIntervalPeriod.
    /// </summary>
    private int _minimumInterval;
    /// <summary>
    /// Created in OnInitialized and disposed in Dispose.
    /// </summary>
    private Timer _timer;

    //Properties to retrieve file requests
    private int _currentStep = 1;
    /// <summary>
    /// Formatted from the polled job's TimeEstimation for FilePreparing.
    /// </summary>
    private string _remainingTime;
    /// <summary>
    /// _downloadToken and _fileName are set only when a polled job reports Completed, and they feed
    /// FilePrepareComplete.
    /// </summary>
    private string _downloadToken;
    private string _fileName;
    /// <summary>
    /// Job being viewed; the timer polls it only while the step is 2. The Back button leaves this
    /// set but changes the step, which stops the polling.
    /// </summary>
    private int? _currentJobId;
    private double? _completedPercentage;
    private int? _completedFileNumber;
    /// <summary>
    /// The three loading flags drive the validate and submit button spinners and the status grid's
    /// progress bar.
    /// </summary>
    private bool _validateLoading;
    private bool _statusListLoading;
    private bool _submitLoading;
    /// <summary>
    /// Set to a fixed message on any failure and cleared to empty after a successful validate or
    /// submit.
    /// </summary>
    private string? _errorMessage;
    
    /// <summary>
    /// Null until the first list fetch completes. Replaced wholesale on each refresh.
    /// </summary>
    private List<FileDownloadRequestItemDto> _fileRequestStatusList;

    /// <summary>
    /// The range actually sent to the API; submit and validate refuse to run while either end is
    /// null.
    /// </summary>
    private MudBlazor.DateRange _dateRange = new MudBlazor.DateRange();
    /// <summary>
    /// Every API call goes through _orgService?.Api.Account, and the user and org ids fall back to
    /// 0 when the service or its data is missing.
    /// </summary>
    private OrgService _orgService;

    /// <summary>
    /// Two blocks: the step grid on top, then either an indeterminate progress bar while GetStatus
    /// is fetching or the "Job status" heading and grid. Sequence numbers are fixed per call site
    /// so the diff can match frames across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "margin-top: 12px");
        builder.OpenComponent<MudGrid>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildJobSteps);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "margin-top: 32px");
        if (_statusListLoading)
        {
            builder.OpenComponent<MudProgressLinear>(6);
            builder.AddAttribute(7, "Color", Color.Primary);
            builder.AddAttribute(8, "Indeterminate", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<AlsalioText>(9);
            builder.AddAttribute(10, "Style", "margin-bottom: 10px");
            builder.AddAttribute(11, "Typo", Typo.h5);
            builder.AddAttribute(12, "FontWeight", TextFontWeight.SemiBold);
            builder.AddAttribute(13, "Color", Color.Primary);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Job status")));
            builder.CloseComponent();

            // Selection is off; rows are the last fetched list and columns come from
            // BuildStatusColumns.
            builder.OpenComponent<AlsalioDataGrid<FileDownloadRequestItemDto>>(15);
            builder.AddAttribute(16, "Selection", false);
            builder.AddAttribute(17, "Items", _fileRequestStatusList);
            builder.AddAttribute(18, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildStatusColumns);
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// _currentStep is 1 for the request form, 2 while a job is preparing, and 3 when it is
    /// complete. The date selector (half width on large screens) appears only on step 1, the step
    /// content always, and the Back button on steps 2 and 3.
    /// </summary>
    private void BuildJobSteps(RenderTreeBuilder builder)
    {
        if (_currentStep == 1)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddAttribute(1, "xs", 12);
            builder.AddAttribute(2, "md", 12);
            builder.AddAttribute(3, "lg", 6);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildDateRangeSelector);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(5);
        builder.AddAttribute(6, "xs", 12);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildStepContent);
        builder.CloseComponent();

        if (_currentStep != 1)
        {
            builder.OpenComponent<MudItem>(8);
            builder.AddAttribute(9, "xs", 12);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)BuildBackButton);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// In interval mode this renders a button that opens the dialog and returns before the picker.
    /// Otherwise the picker two-way binds _dateRange through DateRangeChanged, which is what makes
    /// a chosen range visible to submit and validate.
    /// </summary>
    private void BuildDateRangeSelector(RenderTreeBuilder builder)
    {
        if (DateRangeWithInterval)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "StartIcon", CalendarIcon);
            builder.AddAttribute(2, "EndIcon", ArrowDropDownIcon);
            builder.AddAttribute(3, "Variant", Variant.Outlined);
            builder.AddAttribute(4, "Color", Color.Primary);
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDateTimeDialog));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Date range")));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudDateRangePicker>(7);
        builder.AddAttribute(8, "DateFormat", "dd/MM/yyyy");
        builder.AddAttribute(9, "Margin", Margin.Dense);
        builder.AddAttribute(10, "Label", "Date range");
        builder.AddAttribute(11, "Variant", Variant.Outlined);
        builder.AddAttribute(12, "AnchorOrigin", Origin.BottomLeft);
        builder.AddAttribute(13, "DateRange", _dateRange);
        builder.AddAttribute(14, "DateRangeChanged", EventCallback.Factory.Create<MudBlazor.DateRange>(this, value => _dateRange = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// At most one child is rendered, since _currentStep holds a single value. The form gets its
    /// callbacks and loading flags, the progress view gets the polled figures, and the completion
    /// view gets the token, file name and job id.
    /// </summary>
    private void BuildStepContent(RenderTreeBuilder builder)
    {
        if (_currentStep == 1)
        {
            builder.OpenComponent<FileRequestData>(0);
            builder.AddAttribute(1, "OnSubmitJob", EventCallback.Factory.Create<FileDownloadJobRequest>(this, OnSubmitJob));
            builder.AddAttribute(2, "OnValidateJob", EventCallback.Factory.Create<FileDownloadJobRequest>(this, OnValidateJob));
            builder.AddAttribute(3, "SubmitLoading", _submitLoading);
            builder.AddAttribute(4, "ValidateLoading", _validateLoading);
            builder.AddAttribute(5, "ErrorMessage", _errorMessage);
            builder.AddAttribute(6, "EstimateTime", _estimateTime);
            builder.AddAttribute(7, "IsShowReCreateToggle", IsShowReCreateToggle);
            builder.AddAttribute(8, "FileRequestType", RequestType);
            builder.CloseComponent();
        }

        if (_currentStep == 2)
        {
            builder.OpenComponent<FilePreparing>(9);
            builder.AddAttribute(10, "RemainingTime", _remainingTime);
            builder.AddAttribute(11, "CompletedPercentage", _completedPercentage);
            builder.AddAttribute(12, "CompletedFileNumber", _completedFileNumber);
            builder.AddAttribute(13, "CopyUrl", EventCallback.Factory.Create<string>(this, CopyUrl));
            // Cancel returns the user to step 1 only after the server call and the list refresh
            // finish.
            builder.AddAttribute(14, "OnCancel", EventCallback.Factory.Create(this, OnCancel));
            builder.CloseComponent();
        }

        if (_currentStep == 3)
        {
            builder.OpenComponent<FilePrepareComplete>(15);
            builder.AddAttribute(16, "FileName", _fileName);
            builder.AddAttribute(17, "DownloadToken", _downloadToken);
            builder.AddAttribute(18, "FileRequestDownloadId", _currentJobId);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Only resets the step. No job is cancelled, and the previous job id is kept.
    /// </summary>
    private void BuildBackButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "Variant", Variant.Text);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _currentStep = 1));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Back")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each property column uses three sequence numbers (open, Property, Title), so the starts step
    /// by 3: 0, 3, 6, 9, 12. The template column then begins at 15.
    /// </summary>
    private void BuildStatusColumns(RenderTreeBuilder builder)
    {
        AddPropertyColumn(builder, 0, x => x.RequestType.ToString(), "Data Type");
        AddPropertyColumn(builder, 3, x => x.AccountNumber, "Account Number");
        // Rendered as one string, for example "01/03/2024 - 31/03/2024".
        AddPropertyColumn(builder, 6, x => $"{x.FromDate:dd/MM/yyyy} - {x.ToDate:dd/MM/yyyy}", "Date Range");
        AddPropertyColumn(builder, 9, x => x.Status.ToString(), "Status");
        AddPropertyColumn(builder, 12, x => x.NoCache.ToString(), "Recreate");

        builder.OpenComponent<TemplateColumn<FileDownloadRequestItemDto>>(15);
        builder.AddAttribute(16, "Title", "Action");
        // Per-row action cell: context.Item supplies the row that BuildJobAction decides on.
        builder.AddAttribute(17, "CellTemplate", (RenderFragment<CellContext<FileDownloadRequestItemDto>>)(context => cell => BuildJobAction(cell, context.Item)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a string-typed PropertyColumn. It uses sequence, sequence + 1 and sequence + 2, so
    /// callers must leave a gap of at least three between calls.
    /// </summary>
    private static void AddPropertyColumn(RenderTreeBuilder builder, int sequence, Expression<Func<FileDownloadRequestItemDto, string>> property, string title)
    {
        builder.OpenComponent<PropertyColumn<FileDownloadRequestItemDto, string>>(sequence);
        builder.AddAttribute(sequence + 1, "Property", property);
        builder.AddAttribute(sequence + 2, "Title", title);
        builder.CloseComponent();
    }

    /// <summary>
    /// Rows that are neither Processing nor Completed get an empty action cell.
    /// </summary>
    private void BuildJobAction(RenderTreeBuilder builder, FileDownloadRequestItemDto item)
    {
        if (item.Status != FileDownloadStatus.Processing && item.Status != FileDownloadStatus.Completed)
        {
            return;
        }

        builder.OpenComponent<MudLink>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            if (item.Status == FileDownloadStatus.Completed)
            {
                // Completed rows jump straight to step 3 before the poll returns; processing rows
                // go through ViewJobById, and the fetched status then picks the step.
                ViewCompletedJobById(item.FileDownloadRequestId);
                return;
            }
            ViewJobById(item.FileDownloadRequestId);
        }));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, "View job")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor runs this after OnInitializedAsync and again whenever parameters change. Each run
    /// clears the estimate and reloads the status list with the progress bar shown.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        if (OrgServiceProvider == null) { return; }
        _estimateTime = "";
        await GetStatus();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null) { return; }
        
        _estimateTime = "";
        // Must be awaited before any API call, because every call reads _orgService.
        _orgService = await OrgServiceProvider;
        // Seeds the dialog state and the range sent to the API from the incoming parameters, so a
        // submit works without opening the dialog.
        if (DateRangeWithInterval)
        {
            _dateRangeWithText.FromDate = FromDate;
            _dateRangeWithText.ToDate = ToDate;
            _dateRange = new MudBlazor.DateRange(FromDate, ToDate);
            _intervalWithText.Interval = Interval;
            _intervalWithText.Period = IntervalPeriod;
        }
        await GetStatus();
    }

    /// <summary>
    /// Runs before OnInitializedAsync. The timer fires immediately and then every 2000 ms until
    /// Dispose.
    /// </summary>
    protected override void OnInitialized()
    {
        _timer = new Timer(async _ =>
        {
            // The timer callback runs outside the renderer's context, so the poll and the
            // re-render have to be marshalled through InvokeAsync.
            await InvokeAsync(() =>
            {
                if (_currentStep == 2)
                {
                    if (_currentJobId.HasValue)
                    {
                        // GetFileRequestById is async void, so this tick does not wait for it; the
                        // StateHasChanged below renders the previous values, and the poll renders
                        // again when it finishes.
                        GetFileRequestById(_currentJobId.Value);
                    }
                }
                StateHasChanged();
            });
        }, null, 0, 2000);
    }

    /// <summary>
    /// async void handler passed to FileRequestData. A missing range end is raised as an exception
    /// so that it takes the same catch path, which shows the generic error and reloads the status
    /// list.
    /// </summary>
    private async void OnSubmitJob(FileDownloadJobRequest item)
    {
        try
        {
            if (_dateRange.Start == null || _dateRange.End == null)
            {
                throw new Exception("Please choose date range");
            }

            var userId = _orgService?.UserDataDto.UserId;
            var orgId = _orgService?.UserDataDto.OrgId;

            // The request type chooses the endpoint: DetailUsageDataCSV sends the interval and
            // Values through GetDetailUsageCsv, and any other type sends a plain create with only
            // the dates and the recreate flag.
            _submitLoading = true;
            // make it as foreground to ensure we get the estimated time before going to the next dialog
            var downloadRequest = RequestType == FileRequestType.DetailUsageDataCSV ? await _orgService?.Api.Account.GetDetailUsageCsv(new FileDownloadRequestCreateExtendedDto<DetailUsageDownloadModel>()
            {
                AccountNumber = AccountNumber,
                RequestType = item.DataType,
                OrgId = orgId ?? 0,
                UserId = userId ?? 0,
                Request = new DetailUsageDownloadModel()
                {
                    FromDate = _dateRange.Start.Value,
                    ToDate = _dateRange.End.Value,
                    NoCache = item.Recreate,
                    ValidateOnly = false,
                    ResolutionSize = _intervalWithText.Interval,
                    ResolutionPeriod = _intervalWithText.Period,
                    Values = Values
                }
            })
                : await _orgService?.Api.Account.CreateFileRequestAsync(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
            {
                AccountNumber = AccountNumber,
                RequestType = item.DataType,
                OrgId = orgId ?? 0,
                UserId = userId ?? 0,
                Request = new FileDownloadRequestCreateDto()
                {
                    FromDate = _dateRange.Start.Value,
                    ToDate = _dateRange.End.Value,
                    NoCache = item.Recreate,
                    ValidateOnly = false
                }
            });
            // stop the submit button to grow the progress bar
            _submitLoading = false;

            _errorMessage = string.Empty;

            // A non-negative id starts tracking the job; the first fetch sets the step to 2 or 3
            // from its status, and the timer continues from there.
            if (downloadRequest.FileDownloadRequestId >= 0)
            {
                ViewJobById(downloadRequest.FileDownloadRequestId);
                await GetFileRequestStatusList();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            await GetStatus();
            _errorMessage = "Oops! Something went wrong. Please try again later.";
            _submitLoading = false;
        }

        StateHasChanged();
    }

    /// <summary>
    /// Same request shape as submit but with ValidateOnly true. The only result kept is the time
    /// estimate, which FileRequestData shows through the EstimateTime parameter.
    /// </summary>
    private async void OnValidateJob(FileDownloadJobRequest item)
    {
        try
        {
            if (_dateRange.Start == null || _dateRange.End == null)
            {
                throw new Exception("Please choose date range");
            }

            var userId = _orgService?.UserDataDto.UserId;
            var orgId = _orgService?.UserDataDto.OrgId;

            _validateLoading = true;
            // make it as foreground to ensure we get the estimated time before going to the next dialog
            var validateResult = RequestType == FileRequestType.DetailUsageDataCSV ? await _orgService?.Api.Account.GetDetailUsageCsv(new FileDownloadRequestCreateExtendedDto<DetailUsageDownloadModel>()
            {
                AccountNumber = AccountNumber,
                RequestType = item.DataType,
                OrgId = orgId ?? 0,
                UserId = userId ?? 0,
                Request = new DetailUsageDownloadModel()
                {
                    FromDate = _dateRange.Start.Value,
                    ToDate = _dateRange.End.Value,
                    NoCache = item.Recreate,
                    ValidateOnly = true,
                    ResolutionSize = _intervalWithText.Interval,
                    ResolutionPeriod = _intervalWithText.Period
                }
            })
                : await _orgService?.Api.Account.CreateFileRequestAsync(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
            {
                AccountNumber = AccountNumber,
                RequestType = item.DataType,
                OrgId = orgId ?? 0,
                UserId = userId ?? 0,
                Request = new FileDownloadRequestCreateDto()
                {
                    FromDate = _dateRange.Start.Value,
                    ToDate = _dateRange.End.Value,
                    NoCache = item.Recreate,
                    ValidateOnly = true
                }
            });
            _validateLoading = false;

            _errorMessage = string.Empty;

            // For example, 90 seconds becomes "1 min".
            _estimateTime = FormatSeconds(validateResult.TimeEstimatedSeconds);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            _errorMessage = "Oops! Something went wrong. Please try again later.";
            _validateLoading = false;
        }

        StateHasChanged();
    }
    
    /// <summary>
    /// Fetches one job and maps its status to a step: Completed goes to 3 and records the token and
    /// file name, Processing or New goes to 2, and any other status goes back to 1. It is async
    /// void, so callers continue before it completes.
    /// </summary>
    private async void GetFileRequestById(int id)
    {
        var userId = _orgService?.UserDataDto.UserId;
        var orgId = _orgService?.UserDataDto.OrgId;
        
        var fileRequest = await _orgService?.Api.Account.GetFileRequestById(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
        {
            AccountNumber = AccountNumber,
            FileDownloadRequestId = id,
            OrgId = orgId ?? 0,
            UserId = userId ?? 0
        });

        _completedPercentage = fileRequest!.CompletedPercentage;
        _completedFileNumber = fileRequest.TotalCompletedFile;
        // TimeEstimation is truncated to int; for example, 3725 becomes "1 hr and 2 min".
        _remainingTime = FormatSeconds((int)fileRequest.TimeEstimation);

        if (fileRequest.Status == FileDownloadStatus.Completed)
        {
            _currentStep = 3;
            _downloadToken = fileRequest.DownloadToken;
            _fileName = fileRequest.FileName;
            // Refreshes the grid so the finished job's status appears.
            await GetFileRequestStatusList();
        }
        else if (fileRequest.Status == FileDownloadStatus.Processing || fileRequest.Status == FileDownloadStatus.New)
        {
            _currentStep = 2;
        }
        else
        {
            _currentStep = 1;
        }
        StateHasChanged();
    }

    /// <summary>
    /// Does nothing, not even a re-render, when no job is being tracked. Both success and failure
    /// end on step 1; failure also sets the error message.
    /// </summary>
    private async void OnCancel()
    {
        var userId = _orgService?.UserDataDto.UserId;
        var orgId = _orgService?.UserDataDto.OrgId;
        
        if (_currentJobId != null)
        {
            try
            {
                await _orgService?.Api.Account.CancelFileRequestById(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
                {
                    AccountNumber = AccountNumber,
                    FileDownloadRequestId = _currentJobId.Value,
                    OrgId = orgId ?? 0,
                    UserId = userId ?? 0
                });

                await GetFileRequestStatusList();
                // On success, the form is shown again only after the cancel call and the list
                // refresh have both completed.
                _currentStep = 1;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                _errorMessage = "Oops! Something went wrong. Please try again later.";
                _currentStep = 1;
            }
            StateHasChanged();
        }
    }

    /// <summary>
    /// Renders once with the progress bar, fetches, then renders again with the grid.
    /// </summary>
    private async Task GetStatus()
    {
        _statusListLoading = true;
        StateHasChanged();
        await GetFileRequestStatusList();
        _statusListLoading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Fetches all requests of this component's RequestType for the account and replaces the grid
    /// items.
    /// </summary>
    private async Task GetFileRequestStatusList()
    {
        var userId = _orgService?.UserDataDto.UserId;
        var orgId = _orgService?.UserDataDto.OrgId;

        var fileRequestList = await _orgService?.Api.Account.GetFileRequestList(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
        {
            AccountNumber = AccountNumber,
            OrgId = orgId ?? 0,
            UserId = userId ?? 0,
            RequestType = RequestType
        });

        _fileRequestStatusList = fileRequestList.Items;
    }

    /// <summary>
    /// Records the job so the timer's step-2 polling targets it, then fetches it once immediately.
    /// </summary>
    private void ViewJobById(int jobId)
    {
        _currentJobId = jobId;
        GetFileRequestById(jobId);
    }

    /// <summary>
    /// Setting step 3 first shows the completion view right away; the fetch then fills in the token
    /// and file name.
    /// </summary>
    private void ViewCompletedJobById(int jobId)
    {
        _currentStep = 3;
        _currentJobId = jobId;
        GetFileRequestById(jobId);
    }

    private async Task CopyUrl(string url)
    {
        // Called by FilePreparing with the URL to copy.
        await ClipboardService?.CopyToClipboard(url)!;
    }

    /// <summary>
    /// Stops the two-second timer so no callbacks run after the component is removed.
    /// </summary>
    public void Dispose()
    {
        _timer?.Dispose();
    }

    /// <summary>
    /// Rounds down to the largest whole unit. For example, 59 gives "59 sec", 125 gives "2 min",
    /// 3600 gives "1 hr" and 3725 gives "1 hr and 2 min"; seconds are dropped once the value
    /// reaches an hour, and negative input throws ArgumentException.
    /// </summary>
    private string FormatSeconds(int seconds)
    {
        if (seconds < 0)
            throw new ArgumentException("Seconds cannot be negative.");
        if (seconds < 60)
            return $"{seconds} sec";
        if (seconds < 3600)
        {
            var minutes = seconds / 60;
            return $"{minutes} min";
        }
        var hours = seconds / 3600;
        var remainingMinutes = (seconds % 3600) / 60;
        return remainingMinutes > 0 ? $"{hours} hr and {remainingMinutes} min" : $"{hours} hr";
    }
    
    /// <summary>
    /// Opens the time selector prefilled with the current range, duration text and minimum
    /// interval. The interval and period are added only when the current interval is valid.
    /// </summary>
    private async Task OpenDateTimeDialog()
    {
        var options = new DialogOptions
        {
            CloseOnEscapeKey = true,
            Position = DialogPosition.Center,
            NoHeader = true
        };
        
        var parameters = new DialogParameters<DataServiceTimeSelectorDialog>
        {
            {x => x.FromDate, _dateRangeWithText.FromDate},
            {x => x.ToDate, _dateRangeWithText.ToDate},
            {x => x.Duration, _dateRangeWithText.Text},
            {x => x.MinimumIntervalPeriod, _minimumInterval}
        };
        if (_intervalWithText.IsValid())
        {
            parameters.Add(x => x.Interval, _intervalWithText.Interval);
            parameters.Add(x => x.Period, _intervalWithText.Period);
        }
        var dialog = await Dialog?.ShowAsync<DataServiceTimeSelectorDialog>("", parameters, options);
        var result = await dialog.Result;
        // A cancelled dialog, or a result that is not a DateTimeSelectionResult, leaves all state
        // unchanged.
        if (result.Canceled)
        {
            return;
        }

        if (result.Data is not DataServiceTimeSelectorDialog.DateTimeSelectionResult resultModel)
        {
            return;
        }

        StateHasChanged();

        // Applies the dialog's result only when it differs from the current state, and then takes
        // each part independently only if it is valid.
        if (_intervalWithText != resultModel.IntervalWithText || _dateRangeWithText != resultModel?.DateRangeWithText)
        {
            if (resultModel.DateRangeWithText.IsValid())
            {
                _dateRangeWithText = resultModel.DateRangeWithText;
                // Copies the chosen dates into _dateRange, the value submit and validate actually
                // send.
                _dateRange.Start = _dateRangeWithText.FromDate;
                _dateRange.End = _dateRangeWithText.ToDate;
            }

            if (resultModel.IntervalWithText.IsValid())
            {
                _intervalWithText = resultModel.IntervalWithText;
            }
        }
    }
}
