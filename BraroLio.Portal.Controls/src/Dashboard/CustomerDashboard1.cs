/*
 * Renders a customer and account dashboard as a Blazor component whose render tree is built in
 * code: a header with customer and account pickers and a View Account button, then metric cards,
 * regional price cards and four charts for the selected account. All data comes through delegate
 * parameters supplied by the parent. The component calls those delegates, copies the results into
 * private fields and calls StateHasChanged, so the next render passes the fields on to child
 * components. A selection flows from OnParametersSetAsync or the picker callbacks into
 * SelectedAccountChanged, which navigates, clears the chart fields and reloads the account's data.
 * After the first render a five-minute timer keeps refreshing prices until Dispose cancels it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Controls.Widgets;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Model.Interface.UserDataDto;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Controls.Dashboard
{
    /// <summary>
    /// SelectedCustomer, SelectedAccount and AccountList hold the selection state. Although they
    /// are parameters, the component overwrites them itself when the user picks an item or when
    /// there is only one customer.
    /// </summary>
    public class CustomerDashboard1 : ComponentBase, IDisposable
    {
        /// <summary>
        /// Used only by SelectedAccountChanged, to move to the customer and account route of the
        /// chosen account.
        /// </summary>
        [Inject] protected NavigationManager NavManager { get; set; }
        /// <summary>
        /// Awaited once in OnInitializedAsync. If no cascade supplies it, _orgService stays null
        /// and SelectedAccountChanged ignores every selection.
        /// </summary>
        [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; }
        /// <summary>
        /// Handed to the customer autocomplete as its search function. It is not called directly
        /// here.
        /// </summary>
        [Parameter] [EditorRequired] public Func<string, Task<IEnumerable<CustomerItem>>> OnSearchCustomer { get; set; }
        /// <summary>
        /// Called by GetAccounts with the selected customer's code; the result replaces
        /// AccountList.
        /// </summary>
        [Parameter] [EditorRequired] public Func<string, Task<AccountItemViewModel[]>> OnGetAccounts { get; set; }
        [Parameter] [EditorRequired] public Func<string, Task<IEnumerable<AccountItemViewModel>>> OnSearchAccount { get; set; }
        /// <summary>
        /// Invoked with the selected account number when the View Account button is clicked.
        /// </summary>
        [Parameter] [EditorRequired] public Func<string, Task> OnViewAccountDetails { get; set; }
        [Parameter] public string AlertMessage { get; set; }
        [Parameter] public object[] ComponentColors { get; set; }
        /// <summary>
        /// Called by SetMetricData with the selected account number. The result feeds the Amount
        /// Due and Last Bill cards.
        /// </summary>
        [Parameter] [EditorRequired] public Func<string, Task<DashboardMetricData>> OnLoadMetricData { get; set; }
        /// <summary>
        /// Takes no argument and returns prices for all regions at once. SetRegionPrice maps each
        /// item to a state field by its region id.
        /// </summary>
        [Parameter] [EditorRequired] public Func<Task<List<WholeSalePriceItemDto>>> OnRrpRefresh { get; set; }
        /// <summary>
        /// The four chart loaders are optional. When one is null, its Set method returns at once
        /// and the chart receives null data.
        /// </summary>
        [Parameter] public Func<string, Task<MonthlyConsumptionsChartData>> OnGetMonthlyConsumptions { get; set; } = null;
        [Parameter] public Func<string, Task<DailyConsumptionChartData>> OnGetDailyConsumptions { get; set; } = null;
        [Parameter] public Func<string, Task<MonthlyBilledChartData>> OnGetMonthlyBilled { get; set; } = null;
        [Parameter] public Func<string, Task<CostBreakdownChartData>> OnGetCostBreakdown { get; set; } = null;
        /// <summary>
        /// When the list holds exactly one customer and nothing is selected, OnParametersSetAsync
        /// picks that customer automatically. The customer picker is rendered only for two or more
        /// customers.
        /// </summary>
        [Parameter][EditorRequired] public CustomerItem[] CustomerList { get; set; } = [];
        [Parameter] public string ChipColor { get; set; } = "#594AE2";
        /// <summary>
        /// Defaults to an empty instance, so render and load code can read CustomerName and
        /// CustomerCode on the default without a null check.
        /// </summary>
        [Parameter] public CustomerItem SelectedCustomer { get; set; } = new();
        /// <summary>
        /// An empty AccountNumber hides the View Account button and every card and chart, and makes
        /// each chart loader return early.
        /// </summary>
        [Parameter] public AccountItemViewModel SelectedAccount { get; set; } = new();
        [Parameter] public AccountItemViewModel[] AccountList { get; set; } = [];
        [Parameter] public bool ShowChartToolbar { get; set; } = true;

        /// <summary>
        /// Starts as a fresh instance so Dispose has an object to call Reset on even if the
        /// selector was never rendered. The reference capture in the render tree replaces it with
        /// the rendered selector.
        /// </summary>
        private AccountSelector _accountSelector = new();
        /// <summary>
        /// Cancelled and disposed in Dispose. The price refresh loop started on first render checks
        /// it before each wait.
        /// </summary>
        private readonly CancellationTokenSource _timerCancellationToken = new();

        /// <summary>
        /// Set true in OnInitializedAsync and cleared in OnAfterRenderAsync. While it is true, the
        /// header shows a spinner in place of the pickers and the button.
        /// </summary>
        public bool IsCustomerSelectorLoading = false;
        /// <summary>
        /// True only while GetAccounts is awaiting the account delegate.
        /// </summary>
        public bool IsAccountSelectorLoading = false;

        /// <summary>
        /// Both flags start true, so the cards show their loading state until the first load. The
        /// price flag is cleared after each SetRegionPrice call. The metric flag is cleared only
        /// when an account number is set.
        /// </summary>
        private bool _isPriceDataLoading = true;
        private bool _isMetricDataLoading = true;

        private OrgService _orgService;

        /// <summary>
        /// Metric values copied from the last OnLoadMetricData result. Null values pass straight
        /// through to the cards.
        /// </summary>
        private decimal? _accountBalance;
        private decimal? _latestBill;
        private decimal? _previousBill;
        private int? _percentageDifference;
        private decimal? _consumption;
        /// <summary>
        /// Not nullable: a missing DueDate from the loader becomes DateTime's default value, and
        /// the balance card receives that value.
        /// </summary>
        private DateTime _dueDate;
        /// <summary>
        /// Region prices written by SetRegionPrice. A region missing from a refresh keeps its
        /// previous value.
        /// </summary>
        private decimal? _rrpNsw;
        private decimal? _rrpQld;
        private decimal? _rrpSa;
        private decimal? _rrpVic;
        private decimal? _rrpTas;
        /// <summary>
        /// Holds the LastChanged of the last price item processed, whatever its region.
        /// </summary>
        private DateTime? _rrpLastUpdated;

        /// <summary>
        /// Monthly consumption series. All stay null until SetMonthlyConsumptions fills them, and
        /// ResetGraphData sets them back to null. Item i of each list belongs to the month at index
        /// i of _monthlyTimeList.
        /// </summary>
        private List<DateTime> _monthlyTimeList;
        private List<decimal> _monthlyGenerationConsumptions;
        private List<decimal> _monthlyPeakConsumptions;
        private List<decimal> _monthlyOffPeakConsumptions;
        private List<decimal> _monthlyShoulderConsumptions;
        private List<decimal> _monthlyFlatConsumptions;
        private List<decimal> _monthlyControlledLoadConsumptions;
        private List<decimal> _monthlyOtherConsumptions;
        /// <summary>
        /// Formatted per-month totals, one string per month, built by SetMonthlyConsumptions
        /// through FormatNumber.
        /// </summary>
        private List<string> _monthlyTotalConsumptions;

        /// <summary>
        /// Daily chart series loaded by SetDailyConsumptions, aligned by index with _dailyTimeList.
        /// </summary>
        private List<DateTime> _dailyTimeList;
        private List<decimal> _dailyActualValues;
        private List<decimal> _dailyFinalValues;
        private List<decimal> _dailySubstitutedValues;
        private List<decimal> _dailyEstimatedValues;
        private List<decimal> _dailyProjectedValues;
        private List<decimal> _dailyMissingValues;
        private List<decimal> _dailyLastYearValues;

        /// <summary>
        /// Billing series for the monthly bill chart, loaded by SetMonthlyBilled and aligned by
        /// index with _monthlyBilledTimeList.
        /// </summary>
        private List<DateTime> _monthlyBilledTimeList;
        private List<decimal> _monthlyBilledPaid;
        private List<decimal> _monthlyBilledUnpaid;
        private List<decimal> _monthlyBilledOverdue;
        
        /// <summary>
        /// Filtered cost breakdown pairs, where label i belongs to value i. They stay null until a
        /// load returns both lists.
        /// </summary>
        private List<string> _costBreakdownLabels = null;
        private List<double> _costBreakdownValues = null;
        /// <summary>
        /// Per-day totals from SetDailyConsumptions. They are kept as numbers, unlike the formatted
        /// monthly totals.
        /// </summary>
        private List<decimal> _dailyTotalConsumptions;

        /// <summary>
        /// Builds the whole UI in code. Sequence numbers are literal constants so the renderer can
        /// match frames between renders. Each call site keeps its own number, and any new frame
        /// needs a number not used elsewhere in this method. Nested content is passed as
        /// RenderFragment lambdas on ChildContent.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            #region Header
            builder.OpenComponent<AlsalioGridLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<AlsalioGridItem>(2);
                layout.AddComponentParameter(3, "md", 12);
                layout.AddComponentParameter(4, "Style", "display:flex; align-items:center; min-height: 69px;justify-content:space-between");
                layout.AddAttribute(5, "ChildContent", (RenderFragment)(header =>
                {
                    header.OpenElement(6, "div");
                    header.AddAttribute(7, "class", "gap-4 d-flex flex-wrap");
                    header.AddAttribute(8, "style", "align-items:center");

                    // The left header group has two states: a spinner while customers load, or
                    // else the optional customer picker, the account area and the View Account
                    // button.
                    if (IsCustomerSelectorLoading)
                    {
                        header.OpenComponent<MudProgressCircular>(9);
                        header.AddComponentParameter(10, "Color", Color.Primary);
                        header.AddComponentParameter(11, "Size", Size.Small);
                        header.AddComponentParameter(12, "Indeterminate", true);
                        header.CloseComponent();
                    }
                    else
                    {
                        // With a single customer no picker appears, because OnParametersSetAsync
                        // selects that customer. A null CustomerList also skips the picker, since
                        // the lifted comparison is false.
                        if (CustomerList?.Length > 1)
                        {
                            header.OpenComponent<AlsalioGridItem>(13);
                            header.AddComponentParameter(14, "Style", "width:350px");
                            header.AddAttribute(15, "ChildContent", (RenderFragment)(customerItem =>
                            {
                                customerItem.OpenComponent<AlsalioAutoComplete<CustomerItem>>(16);
                                customerItem.AddComponentParameter(17, "Label", "Select Customer");
                                customerItem.AddComponentParameter(18, "SearchFunc", OnSearchCustomer);
                                customerItem.AddComponentParameter(19, "Value", SelectedCustomer);
                                customerItem.AddComponentParameter(20, "DataList", CustomerList);
                                customerItem.AddComponentParameter(21, "ItemName", new Func<CustomerItem, string>(c => c.CustomerName));
                                // A pick goes through SelectedCustomerChanged, which reloads
                                // accounts and selects the first one.
                                customerItem.AddComponentParameter(22, "AutocompleteValueChanged",
                                    EventCallback.Factory.Create<CustomerItem>(this, SelectedCustomerChanged));
                                customerItem.CloseComponent();
                            }));
                            header.CloseComponent();
                        }

                        // The account area appears only once a customer with a name is selected.
                        // It shows a spinner while GetAccounts runs, an error alert when the
                        // customer has no accounts, or otherwise the account picker.
                        if (IsAccountSelectorLoading)
                        {
                            header.OpenComponent<MudProgressCircular>(23);
                            header.AddComponentParameter(24, "Color", Color.Primary);
                            header.AddComponentParameter(25, "Size", Size.Small);
                            header.AddComponentParameter(26, "Indeterminate", true);
                            header.CloseComponent();
                        }
                        else if (!string.IsNullOrEmpty(SelectedCustomer?.CustomerName))
                        {
                            if (AccountList.Length is 0)
                            {
                                header.OpenComponent<MudAlert>(27);
                                header.AddComponentParameter(28, "Severity", Severity.Error);
                                header.AddAttribute(29, "ChildContent", (RenderFragment)(alert =>
                                {
                                    alert.AddContent(30, "We're sorry, but currently you don't have permission to view any account data. We apologize for any inconvenience this may have caused. If you require access, please feel free to contact our support team");
                                }));
                                header.CloseComponent();
                            }
                            else
                            {
                                header.OpenComponent<AlsalioGridItem>(31);
                                header.AddComponentParameter(32, "Style", "width:350px");
                                header.AddAttribute(33, "ChildContent", (RenderFragment)(accountItem =>
                                {
                                    accountItem.OpenComponent<AccountSelector>(34);
                                    accountItem.AddComponentParameter(35, "Value", SelectedAccount);
                                    accountItem.AddComponentParameter(36, "SearchFunc", OnSearchAccount);
                                    accountItem.AddComponentParameter(37, "DataList", AccountList);
                                    // A pick goes through SelectedAccountChanged, which navigates
                                    // and reloads all account data.
                                    accountItem.AddComponentParameter(38, "AutocompleteValueChanged",
                                        EventCallback.Factory.Create<AccountItemViewModel>(this, SelectedAccountChanged));
                                    // Stores the rendered selector in _accountSelector so Dispose
                                    // can reset it.
                                    accountItem.AddComponentReferenceCapture(39, selector => _accountSelector = (AccountSelector)selector);
                                    accountItem.CloseComponent();
                                }));
                                header.CloseComponent();
                            }
                        }

                        // The button appears only once an account number is set. The click reads
                        // SelectedAccount at click time, so it always opens the current account.
                        if (!string.IsNullOrEmpty(SelectedAccount.AccountNumber))
                        {
                            header.OpenComponent<MudButton>(40);
                            header.AddComponentParameter(41, "Color", Color.Secondary);
                            header.AddComponentParameter(42, "Variant", Variant.Filled);
                            header.AddComponentParameter(43, "data-cy-ref", "alsalio-portal-dashboard-view-account");
                            header.AddComponentParameter(44, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this,
                                    new Func<MouseEventArgs, Task>(_ => OnViewAccountDetails?.Invoke(SelectedAccount.AccountNumber))));
                            header.AddAttribute(45, "ChildContent", (RenderFragment)(button =>
                            {
                                button.AddContent(46, "View Account");
                            }));
                            header.CloseComponent();
                        }
                    }
                    header.CloseElement();

                    // The right-hand info tooltip sits outside every condition, so it renders in
                    // every state.
                    header.OpenElement(47, "div");
                    header.AddAttribute(48, "class", "d-flex");
                    header.AddAttribute(49, "style", "align-items:center");
                    header.OpenComponent<MudTooltip>(50);
                    header.AddComponentParameter(51, "Text", "Data is updated daily and can differ from billed data");
                    header.AddComponentParameter(52, "Placement", Placement.Right);
                    header.AddComponentParameter(53, "Arrow", true);
                    header.AddAttribute(54, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(55);
                        tooltip.AddComponentParameter(56, "Icon", Icons.Material.Outlined.Info);
                        tooltip.AddComponentParameter(57, "Size", Size.Small);
                        tooltip.AddComponentParameter(58, "Color", Color.Default);
                        tooltip.CloseComponent();
                    }));
                    header.CloseComponent();
                    header.CloseElement();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
            #endregion

            #region Dashboard Cards

            // Cards and charts render only when an account number is selected. Before that, only
            // the header is shown.
            if (!string.IsNullOrEmpty(SelectedAccount.AccountNumber))
            {
                builder.OpenComponent<AlsalioGridLayout>(60);
                builder.AddComponentParameter(61, "Style", "margin-top:20px");
                builder.AddAttribute(62, "ChildContent", (RenderFragment)(metrics =>
                {
                    metrics.OpenComponent<AlsalioGridItem>(63);
                    metrics.AddComponentParameter(64, "xs", 18);
                    metrics.AddComponentParameter(65, "sm", 6);
                    metrics.AddAttribute(66, "ChildContent", (RenderFragment)(balanceItem =>
                    {
                        balanceItem.OpenComponent<MetricAcctBal>(67);
                        balanceItem.AddComponentParameter(68, "IsMetricDataLoading", _isMetricDataLoading);
                        balanceItem.AddComponentParameter(69, "Title", "Amount Due");
                        balanceItem.AddComponentParameter(70, "AccountBalance", _accountBalance);
                        // The cast only changes the parameter type. The value passed is never
                        // null, because _dueDate is not nullable.
                        balanceItem.AddComponentParameter(71, "DueDate", (DateTime?)_dueDate);
                        balanceItem.CloseComponent();
                    }));
                    metrics.CloseComponent();

                    metrics.OpenComponent<AlsalioGridItem>(72);
                    metrics.AddComponentParameter(73, "xs", 18);
                    metrics.AddComponentParameter(74, "sm", 6);
                    metrics.AddAttribute(75, "ChildContent", (RenderFragment)(billItem =>
                    {
                        billItem.OpenComponent<MetricLatestBill>(76);
                        billItem.AddComponentParameter(77, "IsMetricDataLoading", _isMetricDataLoading);
                        billItem.AddComponentParameter(78, "Title", "Last Bill");
                        // The difference comes straight from the metric loader. It is not computed
                        // here from the latest and previous bills.
                        billItem.AddComponentParameter(79, "Difference", _percentageDifference);
                        billItem.AddComponentParameter(80, "LatestBill", _latestBill);
                        billItem.AddComponentParameter(81, "PreviousBill", _previousBill);
                        billItem.CloseComponent();
                    }));
                    metrics.CloseComponent();
                }));
                builder.CloseComponent();

                builder.OpenComponent<AlsalioGridLayout>(82);
                builder.AddComponentParameter(83, "Style", "justify-content:space-between !important; margin-top:20px");
                builder.AddAttribute(84, "ChildContent", (RenderFragment)(prices =>
                {
                    // The four price cards share _rrpLastUpdated and _isPriceDataLoading. Only the
                    // state label and the price field differ.
                    prices.OpenComponent<AlsalioGridItem>(85);
                    prices.AddComponentParameter(86, "xs", 6);
                    prices.AddComponentParameter(87, "sm", 3);
                    prices.AddAttribute(88, "ChildContent", (RenderFragment)(priceItem =>
                    {
                        priceItem.OpenComponent<Rrp>(89);
                        priceItem.AddComponentParameter(90, "State", "NSW");
                        priceItem.AddComponentParameter(91, "Price", _rrpNsw);
                        priceItem.AddComponentParameter(92, "LastUpdated", _rrpLastUpdated);
                        priceItem.AddComponentParameter(93, "IsPriceDataLoading", _isPriceDataLoading);
                        priceItem.CloseComponent();
                    }));
                    prices.CloseComponent();

                    prices.OpenComponent<AlsalioGridItem>(94);
                    prices.AddComponentParameter(95, "xs", 6);
                    prices.AddComponentParameter(96, "sm", 3);
                    prices.AddAttribute(97, "ChildContent", (RenderFragment)(priceItem =>
                    {
                        priceItem.OpenComponent<Rrp>(98);
                        priceItem.AddComponentParameter(99, "State", "QLD");
                        priceItem.AddComponentParameter(100, "Price", _rrpQld);
                        priceItem.AddComponentParameter(101, "LastUpdated", _rrpLastUpdated);
                        priceItem.AddComponentParameter(102, "IsPriceDataLoading", _isPriceDataLoading);
                        priceItem.CloseComponent();
                    }));
                    prices.CloseComponent();

                    prices.OpenComponent<AlsalioGridItem>(103);
                    prices.AddComponentParameter(104, "xs", 6);
                    prices.AddComponentParameter(105, "sm", 3);
                    prices.AddAttribute(106, "ChildContent", (RenderFragment)(priceItem =>
                    {
                        priceItem.OpenComponent<Rrp>(107);
                        priceItem.AddComponentParameter(108, "State", "SA");
                        priceItem.AddComponentParameter(109, "Price", _rrpSa);
                        priceItem.AddComponentParameter(110, "LastUpdated", _rrpLastUpdated);
                        priceItem.AddComponentParameter(111, "IsPriceDataLoading", _isPriceDataLoading);
                        priceItem.CloseComponent();
                    }));
                    prices.CloseComponent();

                    prices.OpenComponent<AlsalioGridItem>(112);
                    prices.AddComponentParameter(113, "xs", 6);
                    prices.AddComponentParameter(114, "sm", 3);
                    prices.AddAttribute(115, "ChildContent", (RenderFragment)(priceItem =>
                    {
                        priceItem.OpenComponent<Rrp>(116);
                        priceItem.AddComponentParameter(117, "State", "VIC");
                        priceItem.AddComponentParameter(118, "Price", _rrpVic);
                        priceItem.AddComponentParameter(119, "LastUpdated", _rrpLastUpdated);
                        priceItem.AddComponentParameter(120, "IsPriceDataLoading", _isPriceDataLoading);
                        priceItem.CloseComponent();
                    }));
                    prices.CloseComponent();
                }));
                builder.CloseComponent();

                builder.OpenComponent<AlsalioGridLayout>(121);
                builder.AddComponentParameter(122, "Style", "margin-top: 20px");
                builder.AddAttribute(123, "ChildContent", (RenderFragment)(charts =>
                {
                    // Each chart receives the current field values on every render. A null field
                    // means the data is not loaded yet or no loader was supplied.
                    charts.OpenComponent<MonthlyConsumptionChart>(124);
                    charts.AddComponentParameter(125, "ShowToolbar", ShowChartToolbar);
                    charts.AddComponentParameter(126, "TimeList", _monthlyTimeList);
                    charts.AddComponentParameter(127, "GenerationConsumptions", _monthlyGenerationConsumptions);
                    charts.AddComponentParameter(128, "ShoulderConsumptions", _monthlyShoulderConsumptions);
                    charts.AddComponentParameter(129, "PeakConsumptions", _monthlyPeakConsumptions);
                    charts.AddComponentParameter(130, "OffPeakConsumptions", _monthlyOffPeakConsumptions);
                    charts.AddComponentParameter(131, "FlatConsumptions", _monthlyFlatConsumptions);
                    charts.AddComponentParameter(132, "ControlledLoadConsumptions", _monthlyControlledLoadConsumptions);
                    charts.AddComponentParameter(133, "OtherConsumptions", _monthlyOtherConsumptions);
                    charts.AddComponentParameter(134, "TotalConsumptions", _monthlyTotalConsumptions);
                    // ComponentColors is copied to a new list on every render. A null array passes
                    // null.
                    charts.AddComponentParameter(135, "ComponentColorsList", ComponentColors?.ToList());
                    charts.CloseComponent();

                    charts.OpenComponent<DailyConsumptionChart>(136);
                    charts.AddComponentParameter(137, "ShowToolbar", ShowChartToolbar);
                    charts.AddComponentParameter(138, "TimeList", _dailyTimeList);
                    charts.AddComponentParameter(139, "Actual", _dailyActualValues);
                    charts.AddComponentParameter(140, "Estimated", _dailyEstimatedValues);
                    charts.AddComponentParameter(141, "Projected", _dailyProjectedValues);
                    charts.AddComponentParameter(142, "Missing", _dailyMissingValues);
                    charts.AddComponentParameter(143, "Substituted", _dailySubstitutedValues);
                    charts.AddComponentParameter(144, "Final", _dailyFinalValues);
                    charts.AddComponentParameter(145, "LastYear", _dailyLastYearValues);
                    // The daily totals from SetDailyConsumptions go to the chart together with the
                    // separate series.
                    charts.AddComponentParameter(146, "TotalConsumptions", _dailyTotalConsumptions);
                    charts.AddComponentParameter(147, "ToolTip", "Data is updated every 24hrs. Projected consumption is based on the previous monthly consumption");
                    charts.AddComponentParameter(148, "ComponentColorsList", ComponentColors?.ToList());
                    charts.AddComponentParameter(149, "SelectedAccount", SelectedAccount);
                    charts.CloseComponent();

                    charts.OpenComponent<MonthlyBillChart>(150);
                    charts.AddComponentParameter(151, "ShowToolbar", ShowChartToolbar);
                    charts.AddComponentParameter(152, "TimeList", _monthlyBilledTimeList);
                    charts.AddComponentParameter(153, "Paid", _monthlyBilledPaid);
                    charts.AddComponentParameter(154, "Unpaid", _monthlyBilledUnpaid);
                    charts.AddComponentParameter(155, "Overdue", _monthlyBilledOverdue);
                    charts.AddComponentParameter(156, "ComponentColorsList", ComponentColors?.ToList());
                    charts.AddComponentParameter(157, "SelectedAccount", SelectedAccount);
                    charts.CloseComponent();

                    charts.OpenComponent<CostBreakdownChart>(158);
                    charts.AddComponentParameter(159, "ShowToolbar", ShowChartToolbar);
                    // Labels and values must stay paired by index. SetCostBreakdown adds them
                    // together, so both lists always have the same length.
                    charts.AddComponentParameter(160, "Labels", _costBreakdownLabels);
                    charts.AddComponentParameter(161, "Values", _costBreakdownValues);
                    charts.AddComponentParameter(162, "ToolTip", "The cost break down is based on the latest issued invoice");
                    charts.AddComponentParameter(163, "ComponentColorsList", ComponentColors?.ToList());
                    charts.CloseComponent();
                }));
                builder.CloseComponent();
            }
            #endregion
        }

        /// <summary>
        /// Marks the customer picker as loading first, so the first render shows a spinner. Because
        /// the cascaded task is awaited here, _orgService is set before OnParametersSetAsync can
        /// trigger a selection.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            IsCustomerSelectorLoading = true;
            // Without a cascaded provider, initialization stops here. _orgService stays null, and
            // SelectedAccountChanged then does nothing.
            if (OrgServiceProvider is null) return;

            _orgService = await OrgServiceProvider;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Loads monthly consumption for the selected account and derives the formatted per-month
        /// totals shown by the chart.
        /// </summary>
        private async Task SetMonthlyConsumptions()
        {
            if (OnGetMonthlyConsumptions == null || string.IsNullOrEmpty(SelectedAccount.AccountNumber)) return;

            MonthlyConsumptionsChartData result = await OnGetMonthlyConsumptions(SelectedAccount.AccountNumber);

            _monthlyTimeList = result.MonthlyTimeList;
            _monthlyGenerationConsumptions = result.MonthlyGenerationConsumptions;
            _monthlyPeakConsumptions = result.MonthlyPeakConsumptions;
            _monthlyOffPeakConsumptions = result.MonthlyOffPeakConsumptions;
            _monthlyShoulderConsumptions = result.MonthlyShoulderConsumptions;
            _monthlyFlatConsumptions = result.MonthlyFlatConsumptions;
            _monthlyControlledLoadConsumptions = result.MonthlyControlledLoadConsumptions;
            _monthlyOtherConsumptions = result.MonthlyOtherConsumptions;

            _monthlyTotalConsumptions = new List<string>();
            // Runs once per month in _monthlyTimeList and does nothing when that list is null.
            // Each non-null series needs at least as many items as the time list, or the indexing
            // throws.
            for (int i = 0; i < _monthlyTimeList?.Count; i++)
            {
                // Only peak, off-peak, shoulder, flat and controlled load are summed; generation
                // and other are left out. A null series adds zero. Example: peak 1200, off-peak
                // 300, shoulder null, flat 0 and controlled load 40 give 1540, which is formatted
                // as "1.5K".
                decimal total = (_monthlyPeakConsumptions != null ? _monthlyPeakConsumptions[i] : decimal.Zero) +
                    (_monthlyOffPeakConsumptions != null ? _monthlyOffPeakConsumptions[i] : decimal.Zero) +
                    (_monthlyShoulderConsumptions != null ? _monthlyShoulderConsumptions[i] : decimal.Zero) +
                    (_monthlyFlatConsumptions != null ? _monthlyFlatConsumptions[i] : decimal.Zero) +
                    (_monthlyControlledLoadConsumptions != null ? _monthlyControlledLoadConsumptions[i] : decimal.Zero);
                _monthlyTotalConsumptions.Add(FormatNumber(total));
            }

            StateHasChanged();
        }

        /// <summary>
        /// Shortens a value for display. 2,500,000 gives "2.5M", 1,540 gives "1.5K" and 999.5 gives
        /// "999.50". Rounding happens after the division, so 999,990 gives "1000.0K" rather than a
        /// value in M. Negative values always take the last branch: -2000 gives "-2,000.00".
        /// Separators follow the current culture.
        /// </summary>
        public static string FormatNumber(decimal value)
        {
            if (value >= 1000000)
            {
                return (value / 1000000).ToString("0.0") + "M";
            }
            else if (value >= 1000)
            {
                return (value / 1000).ToString("0.0") + "K";
            }
            else
            {
                return value.ToString("#,##0.00");
            }
        }

        private async Task SetDailyConsumptions()
        {
            // Does nothing without a loader or a selected account, leaving the daily fields as
            // they were (null after ResetGraphData).
            if (OnGetDailyConsumptions == null || string.IsNullOrEmpty(SelectedAccount.AccountNumber)) return;

            DailyConsumptionChartData result = await OnGetDailyConsumptions(SelectedAccount.AccountNumber);

            _dailyTimeList = result.TimeList;
            _dailyActualValues = result.Actual;
            _dailyEstimatedValues = result.Estimated;
            _dailyProjectedValues = result.Projected;
            _dailySubstitutedValues = result.Substituted;
            _dailyMissingValues = result.Missing;
            _dailyFinalValues = result.Final;
            _dailyLastYearValues = result.LastYear;

            // Sums every daily series, excluding last year's comparison values, into one total per
            // day. Each non-null series must be at least as long as the time list.
            _dailyTotalConsumptions = [];
            for (int i = 0; i < _dailyTimeList?.Count; i++)
            {
                // Example: actual 12.5, projected 3 and every other series zero or null give 15.5
                // for that day. A last-year value of 20 on the same day does not change it.
                decimal total = (_dailyActualValues != null ? _dailyActualValues[i] : decimal.Zero) +
                                (_dailyEstimatedValues != null ? _dailyEstimatedValues[i] : decimal.Zero) +
                                (_dailyProjectedValues != null ? _dailyProjectedValues[i] : decimal.Zero) +
                                (_dailySubstitutedValues != null ? _dailySubstitutedValues[i] : decimal.Zero) +
                                (_dailyMissingValues != null ? _dailyMissingValues[i] : decimal.Zero) +
                                (_dailyFinalValues != null ? _dailyFinalValues[i] : decimal.Zero);
                _dailyTotalConsumptions.Add(total);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Copies the billing series as returned, nulls included, without any derived values.
        /// </summary>
        private async Task SetMonthlyBilled()
        {
            if (OnGetMonthlyBilled == null || string.IsNullOrEmpty(SelectedAccount.AccountNumber)) return;

            MonthlyBilledChartData result = await OnGetMonthlyBilled(SelectedAccount.AccountNumber);

            _monthlyBilledTimeList = result.MonthlyBilledTimeList;
            _monthlyBilledPaid = result.MonthlyBilledPaid;
            _monthlyBilledUnpaid = result.MonthlyBilledUnpaid;
            _monthlyBilledOverdue = result.MonthlyBilledOverdue;

            StateHasChanged();
        }

        /// <summary>
        /// Keeps only cost items that have a positive value and a non-empty label.
        /// </summary>
        private async Task SetCostBreakdown()
        {
            if (OnGetCostBreakdown == null || string.IsNullOrEmpty(SelectedAccount.AccountNumber)) return;

            CostBreakdownChartData result = await OnGetCostBreakdown(SelectedAccount.AccountNumber);

            var labels = result.CostBreakdownLabels;
            var values = result.CostBreakdownValues;

            // If either list is null, the fields keep their current values, which are null after
            // ResetGraphData.
            if (labels != null && values != null)
            {
                _costBreakdownLabels = new List<string>();
                _costBreakdownValues = new List<double>();

                // Values decide the loop length, so labels must have at least as many items as
                // values. Example: labels ["Energy", "Fees", ""] with values [80, 0, 5] keep only
                // Energy with 80.
                for (var i = 0; i < values?.Count; i++)
                {
                    if (values[i] > 0 && !string.IsNullOrEmpty(labels[i]))
                    {
                        _costBreakdownLabels?.Add(labels[i]);
                        _costBreakdownValues?.Add(values[i]);
                    }
                }
            }

            StateHasChanged();
        }

        /// <summary>
        /// On first render, loads the four charts, then prices, then metrics. Each load finishes
        /// before the next starts, and each calls StateHasChanged when done. These calls use the
        /// selection that OnParametersSetAsync may already have set.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await SetMonthlyConsumptions();
                await SetDailyConsumptions();
                await SetMonthlyBilled();
                await SetCostBreakdown();

                await SetRegionPrice();
                await SetMetricData();

                using PeriodicTimer timer = new(TimeSpan.FromSeconds(300));

                // Refreshes prices every 300 seconds. The token is checked before each wait, so
                // after Dispose the loop exits once the pending tick arrives. Until then, this
                // first-render call does not return.
                while (!_timerCancellationToken.IsCancellationRequested && await timer.WaitForNextTickAsync())
                {
                    await SetRegionPrice();
                }
            }
            // On the first render this is reached only after the loop ends. Every later render
            // reaches it directly and hides the customer spinner.
            IsCustomerSelectorLoading = false;
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Runs on every parameter update. When no customer code or no account number is set and
        /// there is exactly one customer, it selects that customer and its first account. With
        /// several customers it only re-renders and waits for the user to pick.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (string.IsNullOrEmpty(SelectedCustomer.CustomerCode) || string.IsNullOrEmpty(SelectedAccount.AccountNumber))
            {
                if (CustomerList.Any() && CustomerList.Length is 1)
                {
                    SelectedCustomer = CustomerList[0];
                    AccountList = await GetAccounts();
                    if (AccountList.Any())
                    {
                        SelectedAccount = AccountList[0];
                        // Uses the same path as a user pick, so the URL and all data follow the
                        // auto-selected account.
                        await SelectedAccountChanged(SelectedAccount);
                    }
                }
                StateHasChanged();
            }
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Picking a customer reloads its accounts and selects the first one. When the customer has
        /// no accounts, the selected account is cleared.
        /// </summary>
        private async Task SelectedCustomerChanged(CustomerItem selectedListItem)
        {
            SelectedCustomer = selectedListItem;
            AccountList = await GetAccounts();
            if (AccountList.Any())
            {
                SelectedAccount = AccountList[0];
                await SelectedAccountChanged(AccountList[0]);
            }
            else
            {
                // A new instance has an empty AccountNumber, which hides the button, cards and
                // charts. The previous chart fields stay in memory but are not rendered.
                SelectedAccount = new();
            }
        }

        /// <summary>
        /// Returns without storing the selection when _orgService is null. The route is built from
        /// SelectedCustomer's code, so callers must set the customer first, as both callers here
        /// do. NavigateTo with forceLoad false keeps the app loaded, and replace false adds a
        /// history entry.
        /// </summary>
        private async Task SelectedAccountChanged(AccountItemViewModel selectedListItem)
        {
            if (_orgService is null) return;

            var href = _orgService.Url($"/Home/Customer/{SelectedCustomer.CustomerCode}/Account/{selectedListItem.AccountNumber}");
            NavManager.NavigateTo(href, false, false);

            SelectedAccount = selectedListItem;
            // Clearing first means charts render without the previous account's data while the
            // loaders run, because each loader calls StateHasChanged when it finishes.
            ResetGraphData();
            // Metrics load first, then the four charts in sequence. Prices are not reloaded here
            // because they do not depend on the account.
            await SetMetricData();
            await SetMonthlyConsumptions();
            await SetDailyConsumptions();
            await SetMonthlyBilled();
            await SetCostBreakdown();
        }

        /// <summary>
        /// Nulls every chart field, including the derived totals. Metric and price fields are left
        /// as they are; the next SetMetricData overwrites the metric fields.
        /// </summary>
        private void ResetGraphData()
        {
            _monthlyTimeList = null;
            _monthlyGenerationConsumptions = null;
            _monthlyPeakConsumptions = null;
            _monthlyOffPeakConsumptions = null;
            _monthlyShoulderConsumptions = null;
            _monthlyFlatConsumptions = null;
            _monthlyControlledLoadConsumptions = null;
            _monthlyOtherConsumptions = null;
            _monthlyTotalConsumptions = null;

            // Reset daily consumptions for the new account
            _dailyTimeList = null;
            _dailyActualValues = null;
            _dailyFinalValues = null;
            _dailySubstitutedValues = null;
            _dailyEstimatedValues = null;
            _dailyProjectedValues = null;
            _dailyMissingValues = null;
            _dailyLastYearValues = null;
            _dailyTotalConsumptions = null;

            // Reset monthly billed for the new account
            _monthlyBilledTimeList = null;
            _monthlyBilledPaid = null;
            _monthlyBilledUnpaid = null;
            _monthlyBilledOverdue = null;

            // Reset cost breakdown for the new account
            _costBreakdownLabels = null;
            _costBreakdownValues = null;
        }

        /// <summary>
        /// Raises the account loading flag around the delegate call, so any render during the await
        /// shows the account spinner. If the delegate throws, the flag stays true and the exception
        /// reaches the caller.
        /// </summary>
        private async Task<AccountItemViewModel[]> GetAccounts()
        {
            IsAccountSelectorLoading = true;
            AccountItemViewModel[] accounts = await OnGetAccounts.Invoke(SelectedCustomer.CustomerCode);
            IsAccountSelectorLoading = false;
            return accounts;
        }

        /// <summary>
        /// Does nothing when OnLoadMetricData is null. From the first render with no selection, it
        /// is called with an empty account number; the values are stored, but the loading flag
        /// stays true.
        /// </summary>
        private async Task SetMetricData()
        {
            if (OnLoadMetricData != null)
            {
                // No render happens before the await, so the cards show their loading state only
                // if something else renders while the call is pending.
                _isMetricDataLoading = true;
                DashboardMetricData invoices = await OnLoadMetricData(SelectedAccount.AccountNumber);
                _accountBalance = invoices.AccountBalance;
                _consumption = invoices.EstimatedConsumption;
                _dueDate = invoices.DueDate.GetValueOrDefault();
                _latestBill = invoices.LatestBill;
                _previousBill = invoices.PreviousBill;
                _percentageDifference = invoices.PercentageDifference;

                if (!string.IsNullOrEmpty(SelectedAccount.AccountNumber)) _isMetricDataLoading = false;

                StateHasChanged();
            }
        }

        /// <summary>
        /// Fetches price points for all regions and copies each RRP into the field for its region
        /// id. Unknown ids change no price but still set the last-updated time. The loading flag is
        /// cleared even when the result is null.
        /// </summary>
        private async Task SetRegionPrice()
        {
            List<WholeSalePriceItemDto> pricePoints = await OnRrpRefresh?.Invoke();

            if (pricePoints is not null)
            {
                foreach (WholeSalePriceItemDto pricePoint in pricePoints)
                {
                    switch (pricePoint.RegionId)
                    {
                        case "NSW1":
                            _rrpNsw = pricePoint.RRP;
                            break;
                        case "QLD1":
                            _rrpQld = pricePoint.RRP;
                            break;
                        case "SA1":
                            _rrpSa = pricePoint.RRP;
                            break;
                        case "VIC1":
                            _rrpVic = pricePoint.RRP;
                            break;
                        case "TAS1":
                            _rrpTas = pricePoint.RRP;
                            break;
                    }
                    // Example: if the list ends with a TAS1 item, that item's LastChanged is shown
                    // on all four price cards.
                    _rrpLastUpdated = pricePoint.LastChanged;
                }
                StateHasChanged();
            }

            _isPriceDataLoading = false;
        }

        /// <summary>
        /// Resets the captured account selector, then stops the price loop through the token.
        /// Cancel has to come before Dispose, because cancelling a disposed CancellationTokenSource
        /// throws.
        /// </summary>
        public void Dispose()
        {
            _accountSelector.Reset();
            _timerCancellationToken.Cancel();
            _timerCancellationToken.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
