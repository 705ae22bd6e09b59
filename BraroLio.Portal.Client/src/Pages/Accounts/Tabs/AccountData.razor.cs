/*
 * Builds the account Data tab as one report selector whose items are assembled in code rather than
 * markup. OnInitializedAsync awaits the cascading OrgService, and OnParametersSet then rebuilds
 * the item list from scratch on every parameter set. It adds child-account items when the account
 * has a SiteCode and extra items when the user is a system administrator. Each item carries either
 * a PageContent render fragment that places a download-request or meter-data component, or an
 * OnClickProcess action that opens a MudBlazor dialog with parameters taken from AccountDetail and
 * the OrgService user data. BuildRenderTree only hands the current list to the selector, so the
 * tab's contents depend entirely on what OnParametersSet builds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Pages.Accounts.DataContent;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Controls.DataService;
using BraroLio.Portal.Client.Pages.Accounts;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

/// <summary>
/// Carries the Authorize attribute; the class produces its output in code through BuildRenderTree
/// rather than from Razor markup.
/// </summary>
[Authorize]
public class AccountData : AlsalioControlComponentBase
{
    /// <summary>
    /// Holds the dialog service
    /// </summary>
    [Inject]
    protected IDialogService Dialog { get; set; } = null!;

    /// <summary>
    /// Holds the navigation manager
    /// </summary>
    [Inject]
    protected NavigationManager NavManager { get; set; } = default!;

    /// <summary>
    /// Every use of AccountDetail below goes through the null-conditional operator, so a null
    /// detail yields null AccountNumber, Path and SiteCode values in the dialogs and download
    /// requests, and makes _isChildAccount false.
    /// </summary>
    [Parameter]
    public AccountDetailViewModel? AccountDetail { get; set; }

    /// <summary>
    /// Holds the OrgService provider
    /// </summary>
    [CascadingParameter]
    public required Task<OrgService> OrgServiceProvider { get; set; }

    /// <summary>
    /// Holds the OrgService
    /// </summary>
    private OrgService? _orgService;

    /// <summary>
    /// Holds the base Data Report url
    /// </summary>
    private string _baseAccountDataUrl = string.Empty;

    /// <summary>
    /// Holds the datarepotinfo list
    /// </summary>
    private List<DataReportInfo>? _dataItems;
    
    /// <summary>
    /// Holds if this is a child account and child accounts need to be searched
    /// </summary>
    private bool _isChildAccount;

    /// <summary>
    /// The selector receives the current list reference; a null list is passed through unchanged
    /// when no OrgService is available.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The selector is the only component this class renders; the sequence numbers 0 and 1 are
        // fixed literals, so each render diffs against the same component and only Items changes.
        builder.OpenComponent<AlsalioDataReportSelector>(0);
        // Items is passed by reference; OnParametersSet assigns a new list each time rather than
        // clearing the old one, so the selector receives a different reference after every
        // parameter set.
        builder.AddComponentParameter(1, "Items", this._dataItems);
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per component instance; its only job here is to capture the cascading OrgService
    /// that OnParametersSet and every dialog action depend on.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Base initialization finishes before the OrgService task is awaited.
        await base.OnInitializedAsync();

        // A missing cascading OrgService leaves _orgService null, which keeps OnParametersSet from
        // building any items, so the selector gets a null Items list.
        if (this.OrgServiceProvider is null)
        {
            return;
        }

        // Awaiting here suspends initialization; every item lambda below reads
        // _orgService.UserDataDto, so items must not be built before this assignment.
        _orgService = await this.OrgServiceProvider;
    }

    /// <summary>
    /// Five items are always present, three more when the account has a SiteCode, and four more
    /// when the user is a system administrator; for example a child account viewed by a system
    /// administrator yields 5 + 3 + 4 = 12 items, while an ordinary user on a parent account gets
    /// 5.
    /// </summary>
    protected override void OnParametersSet()
    {
        // OnParametersSet first runs before the awaited OrgServiceProvider completes in
        // OnInitializedAsync, so _orgService is still null then and no items are built; Blazor
        // calls OnParametersSet again after initialization finishes, which fills the list.
        if (this._orgService is null)
        {
            // Returning here also leaves _isChildAccount at its default false and _dataItems at
            // whatever it held before, which on the first call is null.
            return;
        }

        // An account counts as a child (sub-site) account only when its SiteCode is non-empty.
        this._isChildAccount = !string.IsNullOrEmpty(this.AccountDetail?.SiteCode);

        // The list is rebuilt from scratch on every parameter set, so items added below never
        // accumulate across re-renders; the order here is the order the selector receives them.
        this._dataItems =
        [
            new()
            {
                // Every item fills either PageContent, a render fragment, or OnClickProcess, an
                // action that opens a dialog; no item in this method sets both.
                Category = "Downloads",
                Code= "NemData",
                Title = "Nem12/13 data",
                AdditionalInformation = "Zipped Nem12/13 files for each NMI/Month",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 9h-4V3H9v6H5l7 7 7-7zM5 18v2h14v-2H5z\"/>",
                Image = "https://lottie.host/810e1201-f2d2-4ba7-93b6-848c79b9eb7d/qKNhOzvndg.lottie",
                Url = this.NavManager.Uri,
                PageContent = (builder) =>
                {
                    // The fragment runs whenever it is rendered, not when the list is built, so it
                    // reads the AccountDetail current at that moment through the captured this
                    // reference.
                    builder.OpenComponent(0, typeof(AlsalioFileDownloadRequest));
                    builder.AddAttribute(1, "AccountNumber", AccountDetail?.AccountNumber);
                    // The NEM12/13 download takes a plain date range without an interval and
                    // offers the re-create toggle, unlike the detailed usage download.
                    builder.AddAttribute(2, "DateRangeWithInterval", false);
                    // Nem12And13 selects the combined NEM12/13 file request rather than the CSV
                    // request type the Detailed Usage item uses.
                    builder.AddAttribute(3, "RequestType", FileRequestType.Nem12And13);
                    builder.AddAttribute(4, "IsShowReCreateToggle", true);
                    builder.CloseComponent();
                }
            },
            new()
            {
                Category = "Downloads",
                Code= "DetailedUsage",
                Title = "Detailed Usage",
                AdditionalInformation = "Data grid of detailed usage",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 9h-4V3H9v6H5l7 7 7-7zM5 18v2h14v-2H5z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this.NavManager.Uri,
                PageContent = (builder) =>
                {
                    // Same download component as the NEM item, here configured with an interval, a
                    // column list and a default date window.
                    builder.OpenComponent(0, typeof(AlsalioFileDownloadRequest));
                    builder.AddAttribute(1, "AccountNumber", AccountDetail?.AccountNumber);
                    // True makes the request carry an interval, which the IntervalPeriod and
                    // Interval attributes further down supply.
                    builder.AddAttribute(2, "DateRangeWithInterval", true);
                    builder.AddAttribute(3, "RequestType", FileRequestType.DetailUsageDataCSV);
                    // The column list is passed as one comma-separated string; the same string
                    // appears in the administrator Detailed Usage dialog, so a column change has
                    // to be made in both places.
                    builder.AddAttribute(4, "Values", "SiteCode,Meter,Period,Consumption (E),Generation (B),Leading kvarh (Q),Lagging kvarh (K),NetEnergy,DemandkW,DemandkVA,Pf,Quality");
                    // The re-create toggle is hidden for this request, while the NEM download
                    // shows it.
                    builder.AddAttribute(5, "IsShowReCreateToggle", false);
                    // The range and the interval the request starts with (the date dialog shows that interval).
                    builder.AddAttribute(6, "FromDate", DateTime.Today.AddMonths(-1));
                    // ToDate is yesterday, so today is excluded from the default range.
                    builder.AddAttribute(7, "ToDate", DateTime.Today.AddDays(-1));
                    // Minute with an interval of 30 gives thirty-minute steps; the admin Detailed
                    // Usage dialog further down is given the same pair.
                    builder.AddAttribute(8, "IntervalPeriod", Common.Enums.DateTimePeriods.Minute);
                    builder.AddAttribute(9, "Interval", 30);
                    builder.CloseComponent();
                }
            },
            new()
            {
                Category = "Profile",
                Code= "DailyConsumption",
                Title = "Consumption",
                AdditionalInformation = "Consumption by quality",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () => {
                    // NoHeader hides the MudBlazor dialog title, so the account number passed as
                    // the title to Show is not displayed; CloseButton and CloseOnEscapeKey remain
                    // the ways to close it.
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true };
                    // Keys have to match the parameter names of AlsalioDataServiceDialogWrapper.
                    // IsAdmin is filled from IsSystemAdmin and IsOrgAdmin from IsAdmin.
                    // _orgService is read when the action runs, after OnParametersSet has
                    // confirmed it is set, and nothing in this class clears it again.
                    var dialogParameters = new DialogParameters
                    {
                        { "IsAdmin", this._orgService.UserDataDto.IsSystemAdmin },
                        { "IsOrgAdmin", this._orgService.UserDataDto.IsAdmin },
                        { "AccountNumber", this.AccountDetail?.AccountNumber},
                        { "AccountPath", this.AccountDetail?.Path },
                        { "EnableCompare", true },
                        { "OrgCode", this._orgService?.Org },
                        { "Config", Model.Constants.DataViewConfigurations.Consumption(AccountDetail?.AccountNumber, AccountDetail?.SiteCode)},
                        { "Height", "90vh" },
                    };
                    // The returned dialog reference is discarded and its result never awaited, so
                    // closing the dialog leaves this tab unchanged.
                    this.Dialog?.Show<AlsalioDataServiceDialogWrapper>(this.AccountDetail?.AccountNumber, dialogParameters, dialogOptions); 
                }
            },
            new()
            {
                Category = "Profile",
                Code= "MonthlyTOU",
                Title = "Time Of Use",
                AdditionalInformation = "Consumption by time of use",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () => {
                    // Options match the Consumption dialog; only the Config and the two minimum
                    // settings below differ.
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true };
                    // This Time Of Use dialog is the only one that sets both MinimumIntervalPeriod
                    // and MinimumInterval, here to 1 and 30; Billing History and Billed Demand
                    // each set just one of them, to 0.
                    var dialogParameters = new DialogParameters
                    {
                        { "IsAdmin", this._orgService.UserDataDto.IsSystemAdmin },
                        { "IsOrgAdmin", this._orgService.UserDataDto.IsAdmin },
                        { "AccountNumber", this.AccountDetail?.AccountNumber},
                        { "AccountPath", this.AccountDetail?.Path },
                        { "EnableCompare", true },
                        { "OrgCode", this._orgService?.Org },
                        { "Config", Model.Constants.DataViewConfigurations.TimeOfUse(AccountDetail?.AccountNumber, AccountDetail?.SiteCode)},
                        { "Height", "90vh" },
                        { "MinimumIntervalPeriod", 1},
                        { "MinimumInterval", 30}
                    };
                    // Same wrapper and title as Consumption; the TimeOfUse configuration is what
                    // distinguishes the view.
                    this.Dialog?.Show<AlsalioDataServiceDialogWrapper>(this.AccountDetail?.AccountNumber, dialogParameters, dialogOptions);
                }
            },
            new()
            {
                Category = "Life Support",
                Code= "Life Support",
                Title = "Life Support",
                AdditionalInformation = "Data grid including all child accounts",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () =>
                {
                    // This dialog keeps its header, unlike the profile dialogs, so the "Life
                    // Support" title passed to Show is visible.
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true};
                    // Only three parameters are passed, so this action never reads UserDataDto and
                    // sends no admin flags; ProviderName names the data source instead of a
                    // Config.
                    var dialogParameters = new DialogParameters
                    {
                        { "AccountNumber", this.AccountDetail?.AccountNumber },
                        { "OrgCode", this._orgService?.Org },
                        { "ProviderName", "LifeSupport" }
                    };
                    // Opens the general CSV dialog rather than the wrapper the profile items use.
                    this.Dialog?.Show<DataServiceGeneralCsvDialog>("Life Support", dialogParameters, dialogOptions);
                },
            }
        ];

        // Add the demand and billed demand 
        if (this._isChildAccount)
        {
            // Child items are appended after the five common ones, so they follow Life Support in
            // list order, and their configurations receive the account's non-empty SiteCode.
            this._dataItems.Add(
            new()
            {
                Category = "Profile",
                Code= "DetailedDemand",
                Title = "Detailed Demand",
                AdditionalInformation = "Demand charges are billed based on your highest demand for electricity in kilowatts (kW).",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () =>
                {
                    // Same header-less options as the common profile dialogs.
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true};
                    // Includes AccountPath like the Consumption and Time Of Use dialogs, but no
                    // minimum interval settings.
                    var dialogParameters = new DialogParameters
                    {
                        { "IsAdmin", this._orgService.UserDataDto.IsSystemAdmin },
                        { "IsOrgAdmin", this._orgService.UserDataDto.IsAdmin },
                        { "AccountNumber", this.AccountDetail?.AccountNumber},
                        { "AccountPath", this.AccountDetail?.Path },
                        { "EnableCompare", true },
                        { "OrgCode", this._orgService?.Org },
                        { "Config", Model.Constants.DataViewConfigurations.DetailedDemand(AccountDetail?.AccountNumber, AccountDetail?.SiteCode) },
                        { "Height", "90vh" }
                    };
                    // Same wrapper and account-number title as the other profile dialogs.
                    this.Dialog?.Show<AlsalioDataServiceDialogWrapper>(this.AccountDetail?.AccountNumber, dialogParameters, dialogOptions);
                }
            });

            // Billing History sits in the Finance category and omits AccountPath from its
            // parameters.
            this._dataItems.Add(
            new()
            {
                Category = "Finance",
                Code= "BillingHistory",
                Title = "Billing History",
                AdditionalInformation = "Billing history including carbon emissions",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () =>
                {
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true};
                    // MinimumIntervalPeriod is set to 0 here and MinimumInterval is left unset.
                    var dialogParameters = new DialogParameters
                    {
                        { "IsAdmin", this._orgService.UserDataDto.IsSystemAdmin },
                        { "IsOrgAdmin", this._orgService.UserDataDto.IsAdmin },
                        { "AccountNumber", this.AccountDetail?.AccountNumber},
                        { "OrgCode", this._orgService?.Org },
                        { "EnableCompare", true },
                        { "Config", Model.Constants.DataViewConfigurations.BillingHistory(AccountDetail?.AccountNumber, AccountDetail?.SiteCode) },
                        { "Height", "90vh" },
                        { "MinimumIntervalPeriod", 0},
                    };
                    // Opened like the profile dialogs, with the BillingHistory configuration.
                    this.Dialog?.Show<AlsalioDataServiceDialogWrapper>(this.AccountDetail?.AccountNumber, dialogParameters, dialogOptions);
                }
            });

            // Billed Demand shares its description text with Detailed Demand but uses the
            // BilledDemand configuration.
            this._dataItems.Add(
            new()
            {
                Category = "Finance",
                Code= "BilledDemand",
                Title = "Billed Demand",
                AdditionalInformation = "Demand charges are billed based on your highest demand for electricity in kilowatts (kW).",
                Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                Url = this._baseAccountDataUrl,
                OnClickProcess = () =>
                {
                    var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true, NoHeader = true};
                    // This one sets MinimumInterval to 0 and leaves MinimumIntervalPeriod unset,
                    // the reverse of Billing History.
                    var dialogParameters = new DialogParameters
                    {
                        { "IsAdmin", this._orgService.UserDataDto.IsSystemAdmin },
                        { "IsOrgAdmin", this._orgService.UserDataDto.IsAdmin },
                        { "AccountNumber", this.AccountDetail?.AccountNumber},
                        { "OrgCode", this._orgService?.Org },
                        { "EnableCompare", true },
                        { "Config", Model.Constants.DataViewConfigurations.BilledDemand(AccountDetail?.AccountNumber, AccountDetail?.SiteCode)},
                        { "Height", "90vh" },
                        { "MinimumInterval", 0},
                    };
                    // Same wrapper and title pattern as Billing History.
                    this.Dialog?.Show<AlsalioDataServiceDialogWrapper>(this.AccountDetail?.AccountNumber, dialogParameters, dialogOptions);
                }
            });
        }

        // Only Admins Should See This.
        if (this._orgService.UserDataDto.IsSystemAdmin)
        {
            // The check reads IsSystemAdmin only, so organisation admins without that flag get
            // none of these four items; they are appended last, after any child items, whether or
            // not the account is a child.
            this._dataItems.Add(
                new()
                {
                    Category = "Temporary - to be removed",
                    Code= "DetailedUsage",
                    Title = "Detailed Usage",
                    AdditionalInformation = "To be removed",
                    Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                    Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                    Url = this._baseAccountDataUrl,
                    OnClickProcess = () => {
                        // This dialog keeps its header, so the Detailed Usage title passed to Show
                        // is visible.
                        var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true };
                        // Carries the same column list and default date window as the Detailed
                        // Usage download item, but as dialog parameters together with
                        // EnableDateSelection and the IntervalMeterData provider.
                        var dataViewParameters = new DialogParameters
                        {
                            { "AccountNumber", AccountDetail?.AccountNumber },
                            { "OrgCode", _orgService?.Org },
                            { "Values", "SiteCode,Meter,Period,Consumption (E),Generation (B),Leading kvarh (Q),Lagging kvarh (K),NetEnergy,DemandkW,DemandkVA,Pf,Quality" },
                            { "ProviderName", "IntervalMeterData" },
                            { "EnableDateSelection", true },
                            { "FromDate", DateTime.Today.AddMonths(-1)},
                            { "ToDate", DateTime.Today.AddDays(-1)},
                            { "IntervalPeriod", Common.Enums.DateTimePeriods.Minute},
                            { "Interval", 30},
                        };
                        // The dates were computed when the action ran, so each click uses the
                        // current date.
                        this.Dialog?.Show<DataServiceGeneralCsvDialog>("Detailed Usage", dataViewParameters, dialogOptions);  
                    }
                });

            // Renders MeterData through PageContent instead of a dialog and, unlike the other
            // PageContent items, takes its Url from _baseAccountDataUrl rather than the current
            // page URI.
            this._dataItems.Add(
                new()
                {
                    Category = "Temporary - to be removed",
                    Code= "DetailedUsage",
                    Title = "Detailed Usage",
                    AdditionalInformation = "",
                    Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                    Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                    Url = this._baseAccountDataUrl,
                    PageContent = (builder) =>
                    {
                        // The meter data view renders inline and receives only the account number,
                        // without the organisation code the dialog variants pass.
                        builder.OpenComponent(0, typeof(MeterData));
                        builder.AddAttribute(1, "AccountNumber", AccountDetail?.AccountNumber);
                        builder.CloseComponent();
                    }
                });

            // Meter Data names a provider instead of a configuration and opens a different wrapper
            // from the profile items.
            this._dataItems.Add(
                new()
                {
                    Category = "Temporary - to be removed",
                    Code= "MeterData",
                    Title = "Meter Data",
                    AdditionalInformation = "",
                    Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                    Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                    Url = this._baseAccountDataUrl,
                    OnClickProcess = () => {
                        var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true };
                        // IntervalMeterData is the same provider name the admin Detailed Usage
                        // dialog uses, here without columns or dates.
                        var dataViewParameters = new DialogParameters
                        {
                            { "AccountNumber", AccountDetail?.AccountNumber },
                            { "OrgCode", _orgService?.Org },
                            { "ProviderName", "IntervalMeterData" }
                        };
                        // This opens DataServiceDialogWrapper, not the Alsalio wrapper the profile
                        // reports use, and passes no Config, only a provider name.
                        this.Dialog?.Show<DataServiceDialogWrapper>(AccountDetail?.AccountNumber, dataViewParameters, dialogOptions);
                    }
                });

            // Although its category is Finance, this item is added only for system administrators,
            // after the three temporary items.
            this._dataItems.Add(
                new()
                {
                    Category = "Finance",
                    Code= "DetailedFinance",
                    Title = "Detailed Finance",
                    AdditionalInformation = "Data grid of detailed finance",
                    Icon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>",
                    Image = "https://lottie.host/e07603d3-3ab0-48b7-987d-5734ae76b76d/Vs0kvfTyjG.lottie",
                    Url = this._baseAccountDataUrl, 
                    OnClickProcess = () => {
                        // Header shown, so the Detailed Finance title passed to Show is visible.
                        var dialogOptions = new DialogOptions() { CloseButton = true, CloseOnEscapeKey = true, MaxWidth = MaxWidth.Small, FullWidth = true };
                        // The Values string lists the columns to request from the SiteAttributes
                        // provider as one comma-separated string.
                        var dataViewParameters = new DialogParameters
                        {
                            { "AccountNumber", AccountDetail?.AccountNumber },
                            { "OrgCode", _orgService?.Org },
                            { "Values", "ReadType,MeterType,ReadQuality,Consumption,Generation,Net,Capacity,RecordedCapacity,BilledCapacity,Meters,BilledAvgDailyPeak,BilledAvgDailyShoulder,BilledAvgDailyOffPeak,BilledAvgDailyGeneration,BilledAvgDailyControlledLoad,BilledAvgDailyUsage,BilledActualDemandKw,BilledActualDemandKVA,BilledDayKw,Invoice,InvoiceDollars,Invoice Total,InvoiceFromDate,InvoiceRetailDollars,InvoiceNetworkDollars,InvoiceOtherDollars,BilledDayNetKwh,CO2 Emission,FRMP,LNSP,MDP,SiteActive,Tariff" },
                            { "ProviderName", "SiteAttributes" }
                        };
                        // Opened with the general CSV dialog, like Life Support and the admin
                        // Detailed Usage item.
                        this.Dialog?.Show<DataServiceGeneralCsvDialog>("Detailed Finance", dataViewParameters, dialogOptions); 
                    }
                });
        }
    }
}
