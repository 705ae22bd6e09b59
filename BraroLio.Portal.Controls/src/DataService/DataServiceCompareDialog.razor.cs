/*
 * Rebuilds a shared data view's query configuration from a MudBlazor dialog, either comparing the
 * main account with other accounts or with another period, or consolidating several accounts into
 * one view. The UI is written by hand in BuildRenderTree and the Render methods it calls, and
 * helpers that take the caller's builder share its sequence numbers. OnInitialized and
 * OnInitializedAsync seed private working fields from DataViewMaster.Config, and user edits change
 * only those fields. Submit replaces the config through the compare or consolidate path, writes
 * the interval and range, reloads the queries, calls Reload and closes. Cancel leaves the view
 * untouched.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService
{
    /// <summary>
    /// The Theme value read by the render methods is not declared in this class and is inherited
    /// from AlsalioControlComponentBase. When it is null, every ThemeColor passed from it is null
    /// as well.
    /// </summary>
    public class DataServiceCompareDialog : AlsalioControlComponentBase
    {
        /// <summary>
        /// This task is awaited once in OnInitializedAsync to reach the Api for the account lookup.
        /// Initialization cannot finish, and the display type select cannot be enabled, until it
        /// completes.
        /// </summary>
        [CascadingParameter]
        public required Task<OrgService> OrgServiceProvider { get; set; } 
        
        /// <summary>
        /// Only OpenDateTimeDialog uses this, to open DataServiceTimeSelectorDialog on top of this
        /// dialog and wait for its result.
        /// </summary>
        [Inject]
        protected IDialogService Dialog { get; set; } = null!;

        /// <summary>
        /// The MudBlazor dialog host cascades this instance to the dialog content. Submit closes it
        /// normally and Cancel cancels it, so the code that opened the dialog can tell a confirmed
        /// result from a cancelled one.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;

        /// <summary>
        /// This is the view the dialog edits. Its Config seeds the working fields in OnInitialized
        /// and is read again while rendering, for example for the account,
        /// ShowCompareConfigSelection and MaxConsolidateNumber. Nothing on it changes until Submit.
        /// </summary>
        [Parameter,EditorRequired]
        public DataViewMasterService DataViewMaster { get; set; } = null!;

        /// <summary>
        /// Submit calls this after the queries are reloaded and before the dialog closes. When it
        /// is null, the host is not notified and the dialog just closes.
        /// </summary>
        [Parameter]
        public Action? Reload { get; set; }

        [Parameter]
        public bool IsAdmin { get; set; }

        [Parameter]
        public bool IsOrgAdmin { get; set; }
        
        /// <summary>
        /// This holds the item chosen in the display type select. Its Name picks the section that
        /// renders and the path Submit takes. The description under the select comes from this
        /// stored instance, built when the item was chosen. It therefore keeps the account-count
        /// wording of the compare configuration that was selected at that moment, even if the
        /// configuration is changed later.
        /// </summary>
        public DisplayTypeConfiguration SelectedDisplayType = null!;
        /// <summary>
        /// The select starts disabled and only OnInitializedAsync can enable it. Until the account
        /// lookup returns, the user therefore stays on the Compare display type set in
        /// OnInitialized.
        /// </summary>
        private bool _isSelectDisplayTypeDisable = true;
 
        /// <summary>
        /// These are working copies of the view's range and interval. The date section shows them,
        /// OpenDateTimeDialog replaces them, and UpdateDateRangeInterval writes them to the config
        /// only during Submit.
        /// </summary>
        private DateRangeWithText _dateRangeWithText = new();
        private IntervalWithText _intervalWithText = new();
        /// <summary>
        /// The compare grid and the consolidate grid both get this list, so switching display type
        /// keeps the accounts already picked. Its first entry is the main account added in
        /// OnInitialized, until the user removes it or a grid hands back a different list.
        /// </summary>
        private List<string> _accountsSelected = [];

        /// <summary>
        /// Each Name here must match a string case in UpdateCompareConfig and UpdateConfig, and
        /// OnInitialized also matches it against DefaultCompareConfigType. A Name with no such case
        /// would reach Submit, have its queries removed and get none added. The list belongs to
        /// each dialog instance, so the selected configuration is always one of these objects.
        /// </summary>
        private List<CompareConfiguration> AvailableCompareConfig = 
        [
            new CompareConfiguration()
            {
                // Name is the key the switches use. Title is what the select and its converter
                // show, and the consolidate path uses it as the chart title.
                // MaxAccountSelectionNumber caps the account grid in compare mode and feeds the
                // Compare description: with 4 the description reads up to a maximum of 4 accounts.
                Name = "Consumption",
                Title = "Consumption",
                Description = "Consumption by quality. Consumption refers to the total amount of energy used by a consumer over a specific period. In the context of energy products, consumption data is crucial for monitoring and managing energy usage. This data helps in identifying patterns, peak usage times, and potential areas for reducing energy waste. Accurate consumption data can also aid in billing, ensuring that customers are charged correctly based on their actual energy usage. Comparing consumption across different periods or against benchmarks can provide valuable insights for optimizing energy efficiency and making informed decisions.",
                Display = new CompareDisplayDefinition(),
                MaxAccountSelectionNumber = 4
            },  
            new CompareConfiguration()
            {
                Name = "TimeOfUse",
                Title = "Time Of Use",
                Description = "Consumption by Time of Use refers to the total amount of energy used by a consumer, categorized by specific time intervals throughout the day. This data is essential for understanding energy usage patterns, identifying peak and off-peak periods, and optimizing energy consumption strategies. By analyzing time-of-use data, consumers can adjust their habits to reduce costs, such as shifting high-energy activities to off-peak times when rates may be lower. For energy providers, this information helps in demand forecasting, load management, and designing time-based pricing models, ultimately contributing to a more efficient and balanced energy grid.",
                Display = new CompareDisplayDefinition(),
                MaxAccountSelectionNumber = 4
            },  
            new CompareConfiguration()
            {
                Name = "DetailedDemand",
                Title = "Detailed Demand",
                Description = "Detailed Demand",
                Display = new CompareDisplayDefinition(),
                MaxAccountSelectionNumber = 4
            },  
            new CompareConfiguration()
            {
                Name = "BillingHistory",
                Title = "Billing History",
                Description = "Billing History",
                Display = new CompareDisplayDefinition(),
                MaxAccountSelectionNumber = 4
            },  
            new CompareConfiguration()
            {
                Name = "BilledDemand",
                Title = "Billed Demand",
                Description = "Billed Demand",
                Display = new CompareDisplayDefinition(),
                MaxAccountSelectionNumber = 4
            },  
        ];
        
        /// <summary>
        /// OnInitialized sets this to the default or the first configuration, and the configuration
        /// select can change it. Submit's compare path switches on its Name, and the consolidate
        /// path reads its Title.
        /// </summary>
        private CompareConfiguration? _selectedCompareConfig = null;
        /// <summary>
        /// This starts as the default value of CompareType and only the radio group changes it. The
        /// Confirm rule, the compare section's layout and Submit's compare path all read it.
        /// </summary>
        private CompareType SelectedCompareType { get; set; }
        /// <summary>
        /// The component reference capture in RenderPeriodSelection assigns this on render. The
        /// custom Clear, Cancel and Ok picker buttons act through it.
        /// </summary>
        private MudDateRangePicker _picker = null!;
        /// <summary>
        /// This is the comparison period. Every CreatePeriodCompareUpdate call takes its FromDate
        /// and ToDate, CheckDateRangeOverlap tests it against the main range, and the period
        /// summary shows it as Period 2.
        /// </summary>
        private DateRangeWithText _compareDateRange = new();
        /// <summary>
        /// This is the picker's own value, and it may hold an incomplete range while the user is
        /// choosing dates. OnInitialized replaces this first value with the year-shifted main
        /// range.
        /// </summary>
        private DateRange _dateRange = new(DateTime.Now.Date.AddYears(-1), DateTime.Now.Date.AddDays(-1));
        private bool _dateRangeReadOnly = false;
        /// <summary>
        /// Only CheckDateRangeOverlap sets this flag. While it is true, both overlap messages are
        /// shown and Confirm is disabled in period mode. The three fields below mean something only
        /// while the flag is true; otherwise they keep the last overlap found.
        /// </summary>
        private bool _dateRangeOverlapError = false;
        private DateTime _overlapStartDate;
        private DateTime _overlapEndDate;
        private double _numberOfOverlapDays;
        /// <summary>
        /// OnInitialized overwrites both defaults from the config. The dialog does not use them
        /// itself and only forwards them to the time selector dialog.
        /// </summary>
        private int _minimumIntervalPeriod = 1;
        private int _minimumInterval = 5;

        /// <summary>
        /// The large title icon and every section header icon use this style, so they share the
        /// same right margin and secondary text colour.
        /// </summary>
        private const string IconStyle = "margin:0 10px 0 0; color: var(--mud-palette-text-secondary)";
        /// <summary>
        /// Each icon constant is inline SVG content passed as MudIcon's Icon value.
        /// RenderDialogBody uses CompareIcon next to the title, and the section headers each pass
        /// one of the others.
        /// </summary>
        private const string CompareIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9.01 14H2v2h7.01v3L13 15l-3.99-4v3zm5.98-1v-3H22V8h-7.01V5L11 9l3.99 4z\"/>";
        private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>";
        private const string ChartIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 17H7v-7h2v7zm4 0h-2V7h2v10zm4 0h-2v-4h2v4zm2.5 2.1h-15V5h15v14.1zm0-16.1h-15c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h15c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2z\"/>";
        private const string AccountIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M17,19H7v-0.24 C8.42,17.62,10.16,17,12,17s3.58,0.62,5,1.76V19z M19,17.86C17.2,16.09,14.73,15,12,15s-5.2,1.09-7,2.86V5h14V17.86z M12,13 c1.93,0,3.5-1.57,3.5-3.5S13.93,6,12,6c-1.93,0-3.5,1.57-3.5,3.5S10.07,13,12,13z M12,8c0.83,0,1.5,0.67,1.5,1.5S12.83,11,12,11 s-1.5-0.67-1.5-1.5S11.17,8,12,8z\"/></g>";
        private const string ConfigIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M19,19h-1.73L19,17.27V19z M19,16 h-0.85l-3,3h-1.62l3-3h-2.12l-3,3H9.8l3-3h-2.12l-3,3H5.84l3-3H6.72L5,17.72V5h14V16z\"/><polygon points=\"10.67,11 12.67,13 17.75,7.91 16.34,6.5 12.67,10.17 10.67,8.17 6.25,12.59 7.66,14\"/></g></g>";
        
        /// <summary>
        /// Blazor runs OnInitialized before this method, so the main account and date ranges are
        /// already set when the account lookup runs here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Check is there a child account for this account
            var currentAccountNumber = DataViewMaster.Config.Account;
            // The account is fetched only to read its SiteCode. A blank SiteCode leaves the
            // display type select disabled.
            var account = await (await OrgServiceProvider).Api.Account[currentAccountNumber].DataAsync();
            // Blazor renders the dialog once while the lookup above is awaited. The first render
            // therefore shows the display type select disabled, and the dialog renders again after
            // this method completes with the final flag.
            var config = DataViewMaster.Config;
            if (!string.IsNullOrWhiteSpace(account.SiteCode))
            {
                // Enabling the select lets the user switch to Consolidate. While it stays
                // disabled, the display type stays at Compare as OnInitialized set it.
                _isSelectDisplayTypeDisable = false;
            }

            // This check must stay after the SiteCode check. It overrides it, so a config with
            // consolidation off always keeps the select disabled, even when the account has a site
            // code.
            if (!config.EnableConsolidate)
            {
                _isSelectDisplayTypeDisable = true;
            }
            
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// This seeds the dialog from the current view config. The main account is always the first
        /// entry in the selection. The comparison period starts as the same range moved back one
        /// year.
        /// </summary>
        protected override void OnInitialized()
        {
            var config = DataViewMaster.Config;
            // The main account is in the list before any grid renders. The account grid therefore
            // opens with it already selected, and the Confirm rule counts it as one of the two
            // accounts it needs.
            _accountsSelected.Add(config.Account);

            // Both working copies are built from the config's Duration and Interval values. Later
            // edits replace these copies and leave the config as it is.
            _dateRangeWithText = new(config.Duration); 
            _intervalWithText = new(config.Interval);
            // For example, a main range of 2024-03-01 to 2024-03-31 gives a comparison range of
            // 2023-03-01 to 2023-03-31.
            _compareDateRange = new DateRangeWithText(_dateRangeWithText.FromDate.AddYears(-1),
                _dateRangeWithText.ToDate.AddYears(-1));
            _minimumIntervalPeriod = config.MinimumIntervalPeriod;
            _minimumInterval = config.MinimumInterval;
            
            // When DefaultCompareConfigType matches no Name in AvailableCompareConfig,
            // the first available configuration is selected.
            _selectedCompareConfig = (DataViewMaster.Config.DefaultCompareConfigType is not null
                ? AvailableCompareConfig.FirstOrDefault(item=> item.Name == DataViewMaster.Config.DefaultCompareConfigType)
                : null) ?? AvailableCompareConfig.FirstOrDefault();
            
            // GetAvailableDisplayType lists Compare first, so Compare is the starting display
            // type.
            SelectedDisplayType = GetAvailableDisplayType().FirstOrDefault()!;
            // This goes through DateRangePickerChanged so that the picker value, the comparison
            // range and the overlap fields are all set the same way the picker would set them.
            DateRangePickerChanged(new DateRange(_dateRangeWithText.FromDate.AddYears(-1).Date, _dateRangeWithText.ToDate.AddYears(-1).Date));
            base.OnInitialized();
        }

        /// <summary>
        /// The order matters here. The compare or consolidate config is built first. The chosen
        /// interval and duration are then written onto that new config and its queries. Queries are
        /// reloaded and the host is told to reload last, so the chart picks up every change.
        /// </summary>
        private void Submit()
        {
            // Any display type other than Compare, including none, takes the consolidate path.
            if (SelectedDisplayType?.Name == "Compare")
            {
                //Store current configuration
                UpdateCompareConfig(SelectedCompareType, _selectedCompareConfig!, _accountsSelected);
            }
            else
            {
                UpdateConsolidateConfig();
            }
            // This step runs on both paths and only after the config has been replaced, so the
            // interval and range are written onto the new config and not onto one that was just
            // discarded.
            UpdateDateRangeInterval();
            DataViewMaster.ReloadQueries();
            Reload?.Invoke();
            // Closing gives the opener a result that is not cancelled, unlike Cancel. The view has
            // already been rebuilt and reloaded at this point.
            MudDialog.Close();
        }

        /// <summary>
        /// The config is rebuilt from a copy of ConfigInitial, so choices from an earlier compare
        /// or consolidate do not build up. ReloadQueries must run before the loop, because Queries
        /// has to reflect the new config for the query ids to match.
        /// </summary>
        private void UpdateConsolidateConfig()
        {
            DataViewMaster.Config = DataViewMasterService.CopyConfig(DataViewMaster.ConfigInitial);
            // The main display takes its title from the selected compare configuration's Title, so
            // consolidating while Time Of Use is selected titles the chart Time Of Use. A null
            // configuration gives a null title. It is a single element in row 1, column 1.
            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, new() { Title = _selectedCompareConfig?.Title, RowNumber = 1, ColumnNumber = 1 });
            
            DataViewMaster.ReloadQueries();
            
            foreach (var item in DataViewMaster.Queries)
            {
                // Each query id in the reloaded list identifies one render definition and one
                // query in the rebuilt config. These two render properties and the account list
                // below are therefore set once per query.
                DataViewConfigHelper.UpdateRenderDefinitionProperty(DataViewMaster.Config, item.Id, "ShowSeriesId", false);
                DataViewConfigHelper.UpdateRenderDefinitionProperty(DataViewMaster.Config, item.Id, "XAxisTitle", "Meter Read Date");
                // Every query gets the full selected account list, so the consolidated view
                // combines those accounts into one series set instead of one per account.
                DataViewConfigHelper.UpdateQueryProperty(DataViewMaster.Config, item.Id, "Accounts", _accountsSelected);
            }
        }

        /// <summary>
        /// Existing queries are removed first. The UpdateConfig call then replaces Config with a
        /// freshly built one for the chosen type and chart.
        /// </summary>
        private void UpdateCompareConfig(CompareType compareType, CompareConfiguration compareConfiguration, List<string> accountsSelected)
        {
            // UpdateConfig then reads Account and SiteCode from this same config before it
            // replaces the config.
            DataViewConfigHelper.RemoveAllQueries(DataViewMaster.Config);
            switch (compareType)
            {
                case CompareType.OtherPeriods:
                    // Create query compare configurations
                    switch (compareConfiguration.Name)
                    {
                        // Each inner case forwards the same type and the same name to
                        // UpdateConfig, so the inner switch only filters for the five known names.
                        // Any other name leaves the config with its queries already removed and
                        // nothing added.
                        case "Consumption":
                            UpdateConfig(CompareType.OtherPeriods, "Consumption");
                            break;
                        case "TimeOfUse":
                            UpdateConfig(CompareType.OtherPeriods, "TimeOfUse");
                            break;
                        case "DetailedDemand":
                            UpdateConfig(CompareType.OtherPeriods, "DetailedDemand");
                            break;
                        case "BillingHistory":
                            UpdateConfig(CompareType.OtherPeriods, "BillingHistory");
                            break;
                        case "BilledDemand":
                            UpdateConfig(CompareType.OtherPeriods, "BilledDemand");
                            break;
                    }
                
                    break;
                
                case CompareType.OtherAccounts:
                    // This is the same name filter as in the period branch, here for account
                    // comparisons. UpdateConfig reads the selected account list from the field
                    // directly.
                    switch (compareConfiguration.Name)
                    {
                        case "Consumption":
                            UpdateConfig(CompareType.OtherAccounts, "Consumption");
                            break;
                        case "TimeOfUse":
                            UpdateConfig(CompareType.OtherAccounts, "TimeOfUse");
                            break;
                        case "DetailedDemand":
                            UpdateConfig(CompareType.OtherAccounts, "DetailedDemand");
                            break;
                        case "BillingHistory":
                            UpdateConfig(CompareType.OtherAccounts, "BillingHistory");
                            break;
                        case "BilledDemand":
                            UpdateConfig(CompareType.OtherAccounts, "BilledDemand");
                            break;
                    }
                
                    break;
                
                default:
                    // This is reached only for a CompareType other than the two handled above. By
                    // then RemoveAllQueries has already run on the config.
                    throw new ArgumentOutOfRangeException(nameof(compareType), compareType, null);
            }
        }

        private void Cancel()
        {
            // Nothing on DataViewMaster is changed before Submit. Cancelling therefore leaves the
            // view as it was, and Reload is not called.
            MudDialog.Cancel();
        }
        
        /// <summary>
        /// Both ranges are inclusive of their end dates. They overlap when each one starts on or
        /// before the other ends.
        /// </summary>
        private void CheckDateRangeOverlap()
        {
            // Check if there is an overlap
            if (_dateRangeWithText.FromDate <= _compareDateRange.ToDate && _dateRangeWithText.ToDate >= _compareDateRange.FromDate)
            {
                // Calculate the overlap range
                _overlapStartDate = _dateRangeWithText.FromDate > _compareDateRange.FromDate ? _dateRangeWithText.FromDate : _compareDateRange.FromDate;
                // The overlap starts at the later of the two starts and ends at the earlier of the
                // two ends. For example, a main range from day 1 to day 31 of a month and a
                // comparison from day 25 of that month to day 14 of the next give an overlap from
                // day 25 to day 31, which is 6 + 1 = 7 days.
                _overlapEndDate = _dateRangeWithText.ToDate < _compareDateRange.ToDate ? _dateRangeWithText.ToDate : _compareDateRange.ToDate;
                // The +1 counts both end days. For example, an overlap from 2024-01-10 to
                // 2024-01-12 gives 2 days of span + 1 = 3 days.
                _numberOfOverlapDays = (_overlapEndDate - _overlapStartDate).TotalDays + 1;
                // Ranges that share only one day still count. A comparison ending on the day the
                // main range starts gives a span of 0 and an overlap of 0 + 1 = 1 day. TotalDays
                // is a double, so bounds carrying different times of day give a fractional count.
                _dateRangeOverlapError = true;
            }
            else
            {
                // Clearing the flag hides both overlap messages and re-enables Confirm in period
                // mode. The overlap dates and the day count keep their old values.
                _dateRangeOverlapError = false;
            }
        }
        
        /// <summary>
        /// A range with a missing start or end is stored for the picker only. The comparison range
        /// and overlap fields keep their previous values until both dates are set.
        /// </summary>
        private void DateRangePickerChanged(DateRange dateRange)
        {
            // The range is stored first, so the picker keeps showing exactly what the user chose,
            // even when only one end is picked so far.
            _dateRange = dateRange;
            if (_dateRange.Start is not null && _dateRange.End is not null)
            {
                _compareDateRange = new DateRangeWithText(_dateRange.Start.Value, _dateRange.End.Value);
                // The overlap is checked against the current main range, which this method never
                // changes. Only OpenDateTimeDialog changes the main range.
                CheckDateRangeOverlap();
            }
        }
        
        private void AddAccount()
        {
            // The empty entry counts toward the Confirm rule's minimum of two accounts like any
            // other entry.
            _accountsSelected.Add(string.Empty);
            foreach (var item in _accountsSelected)
            {
                Console.WriteLine(item);
            }
        }
        
        /// <summary>
        /// An index outside the list is ignored. StateHasChanged still runs either way.
        /// </summary>
        private void RemoveAccount(int index)
        {
            // For example, with three accounts, index 2 removes the last one and index 3 removes
            // nothing.
            if (index >= 0 && index < _accountsSelected.Count)
            {
                _accountsSelected.RemoveAt(index);
            }
            StateHasChanged();
        }
        
        /// <summary>
        /// The configuration select shows each configuration by its Title. Name is not shown
        /// anywhere in the dialog.
        /// </summary>
        private Func<CompareConfiguration, string> SelectCompareConfigConverter => (item =>
        {
            return item.Title;
        });
        
        private void OnCompareConfigSelected(CompareConfiguration item)
        {
            // The new value reaches the account grid's MaxSelectionNumber and the description
            // under this select on the next render. Nothing is built from it until Submit.
            _selectedCompareConfig = item;
            StateHasChanged();
        }
        
        /// <summary>
        /// A new list is built on each call, and it is called again on every render of the select.
        /// The Compare description reads the selected configuration's MaxAccountSelectionNumber. A
        /// value above 2 produces the "up to N accounts" wording. A value of 2 or less, or a null
        /// configuration, produces the two-accounts wording.
        /// </summary>
        private List<DisplayTypeConfiguration> GetAvailableDisplayType()
        {
            // For example, a configuration with MaxAccountSelectionNumber 4 gives a description
            // reading up to a maximum of 4 accounts. A value of exactly 2 gives the side-by-side
            // wording, because 2 > 2 is false. The Consolidate entry's description is fixed.
            List<DisplayTypeConfiguration> displayTypeList =
            [
                new DisplayTypeConfiguration(){Name = "Compare", Title = "Compare", Description = _selectedCompareConfig?.MaxAccountSelectionNumber > 2 ? $"The Compare display allows you to view up to a maximum of {_selectedCompareConfig?.MaxAccountSelectionNumber} accounts, helping you identify trends and anomalies for more informed, data-driven decision-making." : $"The Compare display allows you to view two accounts side-by-side, helping you identify trends and anomalies for more informed, data-driven decision-making."},
                new DisplayTypeConfiguration(){Name = "Consolidate", Title = "Consolidate", Description = "The Consolidate display allows you to select multiple accounts and aggregate their data into a single view, providing a comprehensive overview of energy usage."},
            ];
            
            return displayTypeList;
        }
        
        private void OnDisplayConfigSelected(DisplayTypeConfiguration item)
        {
            // The item comes from the select, so it is one of the instances
            // GetAvailableDisplayType built for that render. Its description is fixed from then
            // on.
            SelectedDisplayType = item;
            StateHasChanged();
        }
        
        private Func<DisplayTypeConfiguration, string> SelectDisplayTypeConverter => (item =>
        {
            return item.Title;
        });

        /// <summary>
        /// This removes only the first entry equal to the chip text.
        /// </summary>
        void Closed(MudChip<string> chip)
        {
            _accountsSelected.Remove(chip.Text);
        }
        
        private void OnClearAll()
        {
            // This also removes the main account that OnInitialized added. In accounts mode,
            // Confirm therefore stays disabled until at least two accounts are picked again.
            _accountsSelected.Clear();
        }

        /// <summary>
        /// This opens the time selector with the current range and interval. Its result is applied
        /// only when the dialog is not cancelled and returns a DateTimeSelectionResult.
        /// </summary>
        private async Task OpenDateTimeDialog()
        {
            // Pressing Escape cancels the selector, and the code below treats that like the Cancel
            // button. NoHeader hides the title bar, so the empty title passed to ShowAsync is
            // never shown.
            var options = new DialogOptions
              {
                  CloseOnEscapeKey = true,
                  Position = DialogPosition.Center,
                  NoHeader = true
                  
              };

            // The current range goes over as its two dates and its text form, together with the
            // two minimum interval bounds read from the config in OnInitialized.
            var parameters = new DialogParameters<DataServiceTimeSelectorDialog>
            {
                {x => x.FromDate, _dateRangeWithText.FromDate },
                {x => x.ToDate, _dateRangeWithText.ToDate},
                {x => x.Duration, _dateRangeWithText.Text},
                {x => x.MinimumIntervalPeriod, _minimumIntervalPeriod},
                {x => x.MinimumInterval, _minimumInterval},
            };

            // Interval and Period are passed only when the current interval is valid. Otherwise
            // the child dialog uses its own defaults for them.
            if (_intervalWithText.IsValid())
            {
                // Interval and Period come from the same valid object, so the selector never gets
                // one of them without the other.
                parameters.Add(x=>x.Interval, _intervalWithText.Interval);
                parameters.Add(x=>x.Period, _intervalWithText.Period);
            }
            
            var dialog = await Dialog?.ShowAsync<DataServiceTimeSelectorDialog>("", parameters, options)!;
            // Awaiting Result suspends this handler until the selector closes. This dialog stays
            // open underneath and keeps its fields until then.
            var res = await dialog.Result;
            // A cancelled selector leaves both the main range and the interval as they were.
            if (res!.Canceled)
            {
                return;
            }

            // A result with no data, or with data of another type, is ignored in the same way as a
            // cancel.
            if (res.Data is not DataServiceTimeSelectorDialog.DateTimeSelectionResult result)
            {
                return;
            }

            // The range and the interval are validated separately. A valid new range can be
            // applied together with an invalid interval, and the other way round. The overlap is
            // recalculated only when the range changes.
            if (_intervalWithText != result.IntervalWithText || _dateRangeWithText != result?.DateRangeWithText)
            {
                // The comparison range does not move with the main range, so a new main range can
                // create or clear an overlap. For example, if a one-month main range grows to
                // fourteen months with the same end, it then contains the comparison month that
                // was set a year earlier. The whole comparison month becomes the overlap.
                if (result.DateRangeWithText.IsValid())
                {
                    // The new main range is stored before the overlap check. The check compares it
                    // with the comparison range the user set earlier.
                    _dateRangeWithText = result.DateRangeWithText;
                    CheckDateRangeOverlap();
                }

                if (result.IntervalWithText.IsValid())
                {
                    // A change to the interval alone does not recheck the overlap. The interval
                    // reaches the config only through UpdateDateRangeInterval during Submit.
                    _intervalWithText = result.IntervalWithText;
                }
            }
        }
        
        /// <summary>
        /// Interval, Duration and DurationInDays are written onto the config. Each current query is
        /// then told about the new interval and range.
        /// </summary>
        private void UpdateDateRangeInterval()
        {
            // Interval and Duration are written as their text forms, the same text the date
            // section shows next to its labels.
            DataViewConfigHelper.UpdateConfigProperty(DataViewMaster.Config, "Interval", _intervalWithText.Text);
            DataViewConfigHelper.UpdateConfigProperty(DataViewMaster.Config, "Duration", _dateRangeWithText.Text);
            // TimeSpan.Days keeps only the whole-day part of the span. A span of 30 days and 12
            // hours therefore still counts as 30 before the +1.
            var days = _dateRangeWithText.ToDate - _dateRangeWithText.FromDate;
            // The day count includes both ends. For example, 2024-01-01 to 2024-01-31 is a 30-day
            // span + 1 = 31 days.
            var durationInDays = days.Days + 1;
            DataViewConfigHelper.UpdateConfigProperty(DataViewMaster.Config, "DurationInDays", durationInDays);
            
            foreach (var dataViewQueries in DataViewMaster.Queries)
            {
                // Each query receives the dialog's own interval and range objects, the interval
                // first and then the range.
                dataViewQueries.ParentIntervalChanged(_intervalWithText);
                dataViewQueries.ParentDateRangeChanged(_dateRangeWithText);
            }
        }

        private void OnAccountsSelectedChanged(List<string> updatedAccounts)
        {
            // The selector's list replaces this one as a whole, so later changes work on the list
            // the selector supplied.
            _accountsSelected = updatedAccounts;
            StateHasChanged();
        }

        /// <summary>
        /// This builds the query set for one compare type and chart. DuplicateQueries returns
        /// Config with the base queries repeated, and fills copiedMetadataList with one entry per
        /// resulting query, in order. Every index used below depends on that order.
        /// </summary>
        private void UpdateConfig(CompareType compareType, string compareConfigName)
        {
            // Both values are read before any branch replaces Config. Every base configuration
            // below is therefore built for the account and site code the view had when the dialog
            // was submitted.
            var mainAccount = DataViewMaster.Config.Account;
            var mainSiteCode = DataViewMaster.Config.SiteCode;

            // The list is passed by ref to DuplicateQueries, which fills it with one metadata
            // entry for each resulting query. The update helpers take single entries from it to
            // address one query each.
            var copiedMetadataList = new List<string>();
            var updates = new List<UpdateItem>();
            
            // Only the account branches set this value. The period branches use fixed positions
            // because their copy count is always 2.
            var eachBase = 0;
            // At most two queries are placed in each display element. Each chart pairs a main
            // query with a secondary one, such as Consumption with Generation.
            var maxQueryPerElement = 2;
            switch (compareType)
            {
                case CompareType.OtherPeriods:
                    switch (compareConfigName)
                    {
                        case "Consumption":
                            copiedMetadataList.Clear();
                            
                            // With two copies, indices 0 and 1 are the original pair for the main
                            // range. Indices 2 and 3 are the copy that carries the comparison
                            // range and the "_compare" series ids in row 2.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.Consumption(mainAccount, mainSiteCode), 2, ref copiedMetadataList);

                            // The row 1 entries pass no series id, so the main-period queries keep
                            // their own ids. Only the row 2 copies get ids ending in _compare.
                            updates = [];
                            // From the values passed here, the second argument is the row. Rows 1
                            // and 2 hold the main and the comparison period.
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[0], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            // The fifth argument is true only for the secondary query of a pair,
                            // here Generation at index 1 and again at index 3. Across this method,
                            // every chart whose updates set that flag is built with
                            // haveSecondYAxis true.
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[1], 1, false, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            // In every period chart the third argument is false for row 1 and true
                            // for row 2, so it always matches the row.
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[2], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "Consumption_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[3], 2, true, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate, "Generation_compare"));

                            // Updates and the main display are applied only when the duplicate
                            // count matches the four queries indexed above.
                            if (copiedMetadataList.Count == 4)
                            {
                                DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                                // The first argument 2 matches the two periods. The title includes
                                // the main account because period mode charts only that account.
                                DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(2, maxQueryPerElement, haveSecondYAxis:true, title:$"Compare Consumption -{mainAccount}"));
                            }
                            break;
                        
                        case "TimeOfUse":
                            copiedMetadataList.Clear();
                            
                            // Time of use has a single base query. Index 0 is the main period and
                            // index 1 is the comparison period.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.TimeOfUse(mainAccount, mainSiteCode), 2, ref copiedMetadataList);

                            updates = [];
                            // Time of use is the only period chart that passes false in the fourth
                            // argument, where every other period chart passes true. Its account
                            // branch does the same in the third argument of
                            // CreateAccountCompareUpdate.
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[0], 1, false, false, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[1], 2, true, false, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "TimeOfUse_compare"));

                            // The main display here is built with storeMetadata false, the same as
                            // in the accounts branch for time of use.
                            if (copiedMetadataList.Count == 2)
                            {
                                DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                                // No time of use update sets the secondary-query flag, and the
                                // display is built without a second axis to match.
                                DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(2, maxQueryPerElement, haveSecondYAxis:false, title:$"Compare Time Of Use -{mainAccount}"));
                            }

                            break;
                        
                        case "DetailedDemand":
                            copiedMetadataList.Clear();
                            
                            // Detailed demand has four base queries: kW, kVA, Pf and Capacity.
                            // Indices 0 to 3 hold the main period and indices 4 to 7 hold the
                            // comparison period, in the same order.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.DetailedDemand(mainAccount, mainSiteCode), 2, ref copiedMetadataList);

                            updates = [];
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[0], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[1], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[2], 1, false, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[3], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[4], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "DemandKW_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[5], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "DemandKVA_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[6], 2, true, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate, "Pf_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[7], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "Capacity_compare"));

                            // Eight entries means that four base queries were each duplicated
                            // twice: 4 × 2 = 8.
                            if (copiedMetadataList.Count == 8)
                            {
                                DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                                DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(2, maxQueryPerElement, haveSecondYAxis:true, title:$"Compare Detailed Demand -{mainAccount}"));
                            }
                            break;
                        
                        case "BillingHistory":
                            copiedMetadataList.Clear();
                            
                            // Billing history uses the same pair layout as consumption. Indices 0
                            // and 1 are invoices and CO2 for the main range. Indices 2 and 3 are
                            // the same for the comparison range.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.BillingHistory(mainAccount, mainSiteCode), 2, ref copiedMetadataList);

                            updates = [];
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[0], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[1], 1, false, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[2], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "BilledInvoices_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[3], 2, true, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate, "CO2Emission_compare"));
                            
                            // Four entries means that two base queries, invoices and CO2, were
                            // each duplicated twice: 2 × 2 = 4.
                            if (copiedMetadataList.Count == 4)
                            {
                                DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                                DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(2, maxQueryPerElement, haveSecondYAxis:true, title:$"Compare Billing History -{mainAccount}"));
                            }
                            break;
                        
                        case "BilledDemand":
                            copiedMetadataList.Clear();
                            
                            // Billed demand uses the same eight-query layout as detailed demand.
                            // Indices 4 to 7 carry the "_compare" series ids.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.BilledDemand(mainAccount, mainSiteCode), 2, ref copiedMetadataList);

                            updates = [];
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[0], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[1], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[2], 1, false, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[3], 1, false, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[4], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "DemandKW_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[5], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "DemandKVA_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[6], 2, true, true, true, _compareDateRange.FromDate, _compareDateRange.ToDate, "Pf_compare"));
                            updates.AddRange(DataViewCompareUpdateHelper.CreatePeriodCompareUpdate(copiedMetadataList[7], 2, true, true, false, _compareDateRange.FromDate, _compareDateRange.ToDate, "Capacity_compare"));

                            // As with detailed demand, 4 base queries × 2 copies = 8 entries.
                            if (copiedMetadataList.Count == 8)
                            {
                                DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                                DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(2, maxQueryPerElement, haveSecondYAxis:true, title:$"Compare Billed Demand -{mainAccount}"));
                            }
                            break;
                    }

                    break;

                case CompareType.OtherAccounts:
                    switch (compareConfigName)
                    {
                        case "Consumption":
                            copiedMetadataList.Clear();

                            updates = [];
                            // eachBase is the number of queries in one base copy. Account i owns
                            // the block starting at i * eachBase. For example, with 2 base queries
                            // and 3 accounts, the third account (i = 2) uses indices 4 and 5.
                            eachBase = DataViewConfigurations.Consumption(mainAccount, mainSiteCode)!.Queries.Count();
                            // One copy is made per selected account, so the main account at index
                            // 0 is one of the compared accounts.
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.Consumption(mainAccount, mainSiteCode), _accountsSelected.Count, ref copiedMetadataList);
                            // The loop follows the order of the selection list. The main account,
                            // while it is still first, gets the first block of queries.
                            for (var i = 0; i < _accountsSelected.Count; i++)
                            {
                                var item = _accountsSelected[i];
                                
                                var baseIndex = i  * eachBase;
                                // The account number is added to each series id. Duplicate account
                                // entries would therefore produce duplicate series ids.
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 0], i, true, false, item, $"Consumption_{item}"));
                                // For example, with selected accounts X and Y, the updates name
                                // the series Consumption_X and Generation_X at indices 0 and 1,
                                // and Consumption_Y and Generation_Y at indices 2 and 3.
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 1], i, true, true, item, $"Generation_{item}"));
                            }
                            
                            // Unlike the period branches, the account branches apply their updates
                            // and build the display without checking the entry count.
                            DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                            // The account count is passed here where the period branches pass 2.
                            // With a maximum of two queries per element, each account's
                            // Consumption and Generation pair fits one element. The title carries
                            // no account number because several accounts are charted.
                            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(_accountsSelected.Count, maxQueryPerElement, haveSecondYAxis:true, title:$"Compare Consumption"));
                            break;
                        
                        case "TimeOfUse":
                            copiedMetadataList.Clear();

                            updates = [];
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.TimeOfUse(mainAccount, mainSiteCode), _accountsSelected.Count, ref copiedMetadataList);
                            // There is one copy of the single time of use query for each selected
                            // account. With three accounts, indices 0, 1 and 2 are the three
                            // copies.
                            for (var i = 0; i < _accountsSelected.Count; i++)
                            {
                                var item = _accountsSelected[i];
                                // Time of use has one query per copy, so the account index is also
                                // the query index.
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[i], i, false, false, item, $"TimeOfUse_{item}"));
                                
                            }
                            
                            DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(_accountsSelected.Count, maxQueryPerElement, haveSecondYAxis:false, title:"Compare Time Of Use"));
                            break;
                        
                        case "DetailedDemand":
                            copiedMetadataList.Clear();

                            updates = [];
                            // Four queries per account: kW, kVA, Pf and Capacity, at baseIndex + 0
                            // to + 3.
                            eachBase = DataViewConfigurations.DetailedDemand(mainAccount, mainSiteCode)!.Queries.Count();
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.DetailedDemand(mainAccount, mainSiteCode), _accountsSelected.Count, ref copiedMetadataList);
                            for (var i = 0; i < _accountsSelected.Count; i++)
                            {
                                var item = _accountsSelected[i];
                                
                                // For example, the second account (i = 1) starts at 1 × 4 = 4 and
                                // uses indices 4 to 7.
                                var baseIndex = i  * eachBase;
                                // Detailed demand series ids join the chart name, the measure and
                                // the account with hyphens, such as DetailedDemand-Pf-X.
                                // Consumption ids use an underscore instead.
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 0], i, true, false, item, $"DetailedDemand-DemandKW-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 1], i, true, false, item, $"DetailedDemand-DemandKVA-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 2], i, true, true, item, $"DetailedDemand-Pf-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 3], i, true, false, item, $"DetailedDemand-Capacity-{item}"));
                            }
                            
                            DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(_accountsSelected.Count, maxQueryPerElement, haveSecondYAxis:true, title:"Compare Detailed Demand"));
                            break;
                        
                        case "BillingHistory":
                            copiedMetadataList.Clear();

                            updates = [];
                            // Two queries per account: invoices at baseIndex + 0 and CO2 at
                            // baseIndex + 1.
                            eachBase = DataViewConfigurations.BillingHistory(mainAccount, mainSiteCode)!.Queries.Count();
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.BillingHistory(mainAccount, mainSiteCode), _accountsSelected.Count, ref copiedMetadataList);
                            for (var i = 0; i < _accountsSelected.Count; i++)
                            {
                                var item = _accountsSelected[i];
                                
                                // With two accounts, the second account (i = 1) starts at 1 × 2 =
                                // 2, with invoices at index 2 and CO2 at index 3.
                                var baseIndex = i * eachBase;
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 0], i, true, false, item, $"BilledInvoices_{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 1], i, true, true, item, $"CO2Emission_{item}"));
                            }
                            
                            DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(_accountsSelected.Count, maxQueryPerElement, haveSecondYAxis:true, title:"Compare Billing History"));
                            break;
                        
                        case "BilledDemand":
                            copiedMetadataList.Clear();

                            updates = [];
                            // Four queries per account in the same order as detailed demand.
                            eachBase = DataViewConfigurations.BilledDemand(mainAccount, mainSiteCode)!.Queries.Count();
                            DataViewMaster.Config = DataViewConfigHelper.DuplicateQueries(DataViewConfigurations.BilledDemand(mainAccount, mainSiteCode), _accountsSelected.Count, ref copiedMetadataList);
                            for (var i = 0; i < _accountsSelected.Count; i++)
                            {
                                var item = _accountsSelected[i];
                                
                                // For example, the third account (i = 2) starts at 2 × 4 = 8 and
                                // uses indices 8 to 11.
                                var baseIndex = i * eachBase;
                                // Billed demand ids use the BilledDemand prefix, so they never
                                // clash with detailed demand ids for the same account.
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 0], i, true, false, item, $"BilledDemand-DemandKW-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 1], i, true, false, item, $"BilledDemand-DemandKVA-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 2], i, true, true, item, $"BilledDemand-Pf-{item}"));
                                updates.AddRange(DataViewCompareUpdateHelper.CreateAccountCompareUpdate(copiedMetadataList[baseIndex + 3], i, true, false, item, $"BilledDemand-Capacity-{item}"));
                            }
                            
                            DataViewConfigHelper.ApplyUpdates(DataViewMaster.Config, updates);
                            DataViewConfigHelper.UpdateMainDisplay(DataViewMaster.Config, DataViewCompareUpdateHelper.CreateMainDisplay(_accountsSelected.Count, maxQueryPerElement, haveSecondYAxis:true, title:"Compare Billed Demand"));
                            break;
                    }

                    break;

                default:
                    // Any other CompareType throws here. UpdateCompareConfig already throws for
                    // the same values before it calls this method.
                    throw new ArgumentOutOfRangeException(nameof(compareType), compareType, null);
            }
        }

        /// <summary>
        /// Sequence numbers in these render methods are fixed literals. Blazor relies on them to
        /// diff frames between renders. Each section uses spaced blocks (20, 30, 40…) so that
        /// conditional parts never share a number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dialog's content and actions go to MudDialog as two fragments. Each fragment is
            // rendered with its own builder, so its sequence numbers start again at 0.
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Style", "min-width:1000px; height:89vh");
            builder.AddComponentParameter(2, "ContentStyle", "padding:0");
            builder.AddAttribute(3, "DialogContent", new RenderFragment(RenderDialogContent));
            builder.AddAttribute(4, "DialogActions", new RenderFragment(RenderDialogActions));
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            // The paper is the dialog's 89vh height minus 50px. It scrolls vertically and hides
            // horizontal overflow, so long sections scroll inside it.
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Style", "height: calc(89vh - 50px); overflow: scroll; overflow-x: hidden; padding: 24px");
            builder.AddAttribute(3, "ChildContent", new RenderFragment(RenderDialogBody));
            builder.CloseComponent();
        }

        private void RenderDialogBody(RenderTreeBuilder builder)
        {
            // The title row uses sequences 0 to 11 on this builder, so the sections that follow
            // start at 20.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; align-items: center");
            builder.OpenComponent<MudIcon>(2);
            builder.AddComponentParameter(3, "Size", Size.Large);
            builder.AddComponentParameter(4, "Style", IconStyle);
            builder.AddComponentParameter(5, "Icon", CompareIcon);
            builder.CloseComponent();
            builder.OpenComponent<AlsalioText>(6);
            builder.AddComponentParameter(7, "Style", "padding:10px 0");
            builder.AddComponentParameter(8, "Typo", Typo.h3);
            builder.AddComponentParameter(9, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(10, "FontWeight", TextFontWeight.SemiBold);
            builder.AddAttribute(11, "ChildContent", new RenderFragment(text => text.AddContent(0, "Compare")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<MudPaper>(20);
            builder.AddComponentParameter(21, "Elevation", 0);
            builder.AddComponentParameter(22, "Style", "padding:15px 0");
            builder.AddAttribute(23, "ChildContent", new RenderFragment(RenderDateRangeSection));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(30);
            builder.AddComponentParameter(31, "Elevation", 0);
            builder.AddComponentParameter(32, "Style", "padding:0 0 15px 0");
            builder.AddAttribute(33, "ChildContent", new RenderFragment(RenderDisplayTypeSection));
            builder.CloseComponent();

            // Only one of the compare or consolidate sections is rendered, chosen by the selected
            // display type. No selection shows the consolidate section.
            if (SelectedDisplayType?.Name == "Compare")
            {
                builder.OpenComponent<MudPaper>(40);
                builder.AddComponentParameter(41, "Elevation", 0);
                builder.AddComponentParameter(42, "Style", "padding:15px 0");
                builder.AddAttribute(43, "ChildContent", new RenderFragment(RenderCompareSection));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudPaper>(50);
                builder.AddComponentParameter(51, "Elevation", 0);
                builder.AddComponentParameter(52, "Style", "padding:15px 0");
                builder.AddAttribute(53, "ChildContent", new RenderFragment(RenderConsolidateSection));
                builder.CloseComponent();
            }

            // The configuration select appears only when the config allows it. Otherwise Submit
            // uses the configuration chosen in OnInitialized, and the user never sees it.
            if (DataViewMaster.Config.ShowCompareConfigSelection)
            {
                builder.OpenComponent<MudPaper>(60);
                builder.AddComponentParameter(61, "Elevation", 0);
                builder.AddComponentParameter(62, "Style", "padding:15px 0");
                builder.AddAttribute(63, "ChildContent", new RenderFragment(RenderCompareConfigSection));
                builder.CloseComponent();
            }

            builder.OpenComponent<AlsalioText>(70);
            builder.AddComponentParameter(71, "Style", "padding:5px 0");
            builder.AddComponentParameter(72, "Typo", Typo.body1);
            builder.AddComponentParameter(73, "ThemeColor", Theme?.PaletteLight.Warning);
            builder.AddComponentParameter(74, "FontWeight", TextFontWeight.SemiBold);
            builder.AddAttribute(75, "ChildContent", new RenderFragment(text => text.AddContent(0, "Note: Compare will reload the queries and graph with new configuration")));
            builder.CloseComponent();
        }

        /// <summary>
        /// This writes sequences 0 to 11 directly on the caller's builder, so every caller starts
        /// its own frames at 20 or later. The title fragment becomes the ChildContent of
        /// AlsalioText and is rendered there with its own builder.
        /// </summary>
        private void RenderSectionHeader(RenderTreeBuilder builder, string icon, RenderFragment title)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "display: flex; align-items: center");
            builder.OpenComponent<MudIcon>(2);
            builder.AddComponentParameter(3, "Size", Size.Medium);
            builder.AddComponentParameter(4, "Style", IconStyle);
            builder.AddComponentParameter(5, "Icon", icon);
            builder.CloseComponent();
            builder.OpenComponent<AlsalioText>(6);
            builder.AddComponentParameter(7, "Style", "padding:5px 0");
            builder.AddComponentParameter(8, "Typo", Typo.h6);
            builder.AddComponentParameter(9, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(10, "FontWeight", TextFontWeight.Bold);
            builder.AddAttribute(11, "ChildContent", title);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// The sequence argument is the base number. This method uses sequence to sequence + 3, so
        /// callers space calls at least 4 apart; the callers here use 0 and 10.
        /// </summary>
        private static void RenderInfoItem(RenderTreeBuilder builder, int sequence, string label, string? value)
        {
            // On a 12-column grid, sm 12 takes the full width on small screens and md 6 takes half
            // on medium ones, so the two info items sit side by side.
            builder.OpenComponent<MudItem>(sequence);
            builder.AddComponentParameter(sequence + 1, "sm", 12);
            builder.AddComponentParameter(sequence + 2, "md", 6);
            builder.AddAttribute(sequence + 3, "ChildContent", new RenderFragment(item =>
            {
                item.OpenComponent<MudPaper>(0);
                item.AddComponentParameter(1, "Elevation", 0);
                item.AddAttribute(2, "ChildContent", new RenderFragment(paper =>
                {
                    paper.OpenComponent<AlsalioText>(0);
                    paper.AddComponentParameter(1, "Style", "padding:5px 0");
                    paper.AddComponentParameter(2, "Typo", Typo.body1);
                    paper.AddComponentParameter(3, "FontWeight", TextFontWeight.Regular);
                    paper.AddAttribute(4, "ChildContent", new RenderFragment(text =>
                    {
                        // Label and value are separate content frames. A null value renders only
                        // the label.
                        text.AddContent(0, label);
                        text.AddContent(1, value);
                    }));
                    paper.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// This method uses sequence to sequence + 5, so callers must leave that range free.
        /// </summary>
        private static void RenderDescription(RenderTreeBuilder builder, int sequence, string? description)
        {
            // The mt-2 class adds a small top margin that separates the description from the
            // select above it.
            builder.OpenComponent<MudPaper>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "mt-2 ");
            builder.AddComponentParameter(sequence + 2, "Outlined", false);
            builder.AddComponentParameter(sequence + 3, "Square", false);
            builder.AddComponentParameter(sequence + 4, "Elevation", 0);
            builder.AddAttribute(sequence + 5, "ChildContent", new RenderFragment(paper =>
            {
                paper.OpenComponent<AlsalioText>(0);
                paper.AddComponentParameter(1, "Typo", Typo.body2);
                paper.AddAttribute(2, "ChildContent", new RenderFragment(text => text.AddContent(0, description)));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderDateRangeSection(RenderTreeBuilder builder)
        {
            // The Update button sits inside the header's title fragment, which has its own
            // builder, so its sequences 0 to 7 do not clash with this method's 20 to 23.
            RenderSectionHeader(builder, CalendarIcon, title =>
            {
                title.AddContent(0, "Date Range & Interval ");
                title.OpenElement(1, "span");
                title.OpenComponent<MudButton>(2);
                title.AddComponentParameter(3, "Color", Color.Primary);
                title.AddComponentParameter(4, "Variant", Variant.Text);
                // A callback created with this re-renders the dialog after the handler finishes.
                // The new range and interval text therefore appear once the selector has closed.
                title.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDateTimeDialog));
                title.AddComponentParameter(6, "Size", Size.Small);
                title.AddAttribute(7, "ChildContent", new RenderFragment(text => text.AddContent(0, "Update")));
                title.CloseComponent();
                title.CloseElement();
            });

            builder.OpenComponent<MudGrid>(20);
            builder.AddComponentParameter(21, "Spacing", 3);
            builder.AddComponentParameter(22, "Class", "gap-0");
            builder.AddAttribute(23, "ChildContent", new RenderFragment(grid =>
            {
                // Each info item uses four sequence numbers, so the bases 0 and 10 leave room
                // between them.
                RenderInfoItem(grid, 0, "Date Range: ", _dateRangeWithText.Text);
                RenderInfoItem(grid, 10, "Interval: ", _intervalWithText.Text);
            }));
            builder.CloseComponent();
        }

        private void RenderDisplayTypeSection(RenderTreeBuilder builder)
        {
            RenderSectionHeader(builder, ChartIcon, title => title.AddContent(0, "Display type"));

            builder.OpenComponent<MudGrid>(20);
            builder.AddAttribute(21, "ChildContent", new RenderFragment(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "xs", 12);
                grid.AddComponentParameter(2, "md", 12);
                grid.AddComponentParameter(3, "Style", "padding-bottom: 0");
                grid.AddAttribute(4, "ChildContent", new RenderFragment(RenderDisplayTypeSelect));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderDisplayTypeSelect(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<DisplayTypeConfiguration>>(0);
            // While this is true, the user cannot move away from the current display type.
            builder.AddComponentParameter(1, "Disabled", _isSelectDisplayTypeDisable);
            builder.AddComponentParameter(2, "Style", "margin-top: 8px;");
            builder.AddComponentParameter(3, "Label", "Display type");
            builder.AddComponentParameter(4, "Value", SelectedDisplayType);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<DisplayTypeConfiguration>(this, OnDisplayConfigSelected));
            builder.AddComponentParameter(6, "ToStringFunc", SelectDisplayTypeConverter);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            builder.AddComponentParameter(8, "Required", true);
            builder.AddComponentParameter(9, "Margin", Margin.Dense);
            builder.AddAttribute(10, "ChildContent", new RenderFragment(select =>
            {
                // Every item in the loop reuses sequence 0. Without a key, Blazor matches the
                // items by position between renders.
                foreach (var item in GetAvailableDisplayType())
                {
                    select.OpenComponent<MudSelectItem<DisplayTypeConfiguration>>(0);
                    select.AddComponentParameter(1, "Value", item);
                    select.AddAttribute(2, "ChildContent", new RenderFragment(text => text.AddContent(0, item.Title)));
                    select.CloseComponent();
                }
            }));
            builder.CloseComponent();

            // A null display type renders the select with no description under it.
            if (SelectedDisplayType is not null)
            {
                RenderDescription(builder, 20, SelectedDisplayType?.Description);
            }
        }

        private void RenderCompareSection(RenderTreeBuilder builder)
        {
            RenderSectionHeader(builder, AccountIcon, title => title.AddContent(0, "Compare type"));

            builder.OpenElement(20, "div");
            builder.OpenComponent<MudRadioGroup<CompareType>>(21);
            // The ValueChanged lambda only stores the value. The callback, created with this, then
            // re-renders the dialog, which swaps between the account grid and the period picker.
            builder.AddComponentParameter(22, "Value", SelectedCompareType);
            builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<CompareType>(this, value => SelectedCompareType = value));
            builder.AddAttribute(24, "ChildContent", new RenderFragment(group =>
            {
                // Each radio uses four sequence numbers, 0 to 3 and 10 to 13, inside the group
                // fragment.
                RenderCompareTypeRadio(group, 0, CompareType.OtherAccounts, "Other accounts");
                RenderCompareTypeRadio(group, 10, CompareType.OtherPeriods, "Different period");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The account grid replaces the period picker. The early return keeps the period
            // section from rendering in accounts mode.
            if (SelectedCompareType == CompareType.OtherAccounts)
            {
                builder.OpenComponent<AlsalioAccountGridSelector>(30);
                builder.AddComponentParameter(31, "AccountsSelectedChanged", EventCallback.Factory.Create<List<string>>(this, OnAccountsSelectedChanged));
                // The grid's limit comes from the selected compare configuration. When no
                // configuration is selected, null is passed.
                builder.AddComponentParameter(32, "MaxSelectionNumber", _selectedCompareConfig?.MaxAccountSelectionNumber);
                builder.AddComponentParameter(33, "InitialSearch", DataViewMaster.Config.Account);
                builder.AddComponentParameter(34, "AccountsSelected", _accountsSelected);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudGrid>(40);
            builder.AddAttribute(41, "ChildContent", new RenderFragment(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "xs", 12);
                grid.AddComponentParameter(2, "md", 6);
                grid.AddAttribute(3, "ChildContent", new RenderFragment(RenderPeriodSelection));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void RenderCompareTypeRadio(RenderTreeBuilder builder, int sequence, CompareType value, string text)
        {
            builder.OpenComponent<MudRadio<CompareType>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Color", Color.Primary);
            builder.AddComponentParameter(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "ChildContent", new RenderFragment(content => content.AddContent(0, text)));
            builder.CloseComponent();
        }

        private void RenderPeriodSelection(RenderTreeBuilder builder)
        {
            // _dateRange goes into the picker, and every committed change comes back through
            // DateRangePickerChanged.
            builder.OpenComponent<MudDateRangePicker>(0);
            builder.AddComponentParameter(1, "Class", "time-selector-dialog-content");
            // The picker shows dates as day/month/year, while the period summary below uses
            // year-month-day.
            builder.AddComponentParameter(2, "DateFormat", "dd/MM/yyyy");
            builder.AddComponentParameter(3, "Label", "Date Range");
            builder.AddComponentParameter(4, "DateRange", _dateRange);
            builder.AddComponentParameter(5, "DateRangeChanged", EventCallback.Factory.Create<DateRange>(this, DateRangePickerChanged));
            // With AutoClose off, a picked range stays pending until the Ok button closes the
            // picker with true.
            builder.AddComponentParameter(6, "AutoClose", false);
            builder.AddComponentParameter(7, "PickerVariant", PickerVariant.Dialog);
            builder.AddComponentParameter(8, "ReadOnly", _dateRangeReadOnly);
            // The custom actions replace the picker's default buttons. Clear, Cancel and Ok must
            // work through the captured _picker reference.
            builder.AddAttribute(9, "PickerActions", new RenderFragment<MudPicker<DateTime?>>(_ => RenderPickerActions));
            // The reference is captured on render. The picker action buttons can only be used
            // after the picker has rendered once.
            builder.AddComponentReferenceCapture(10, value => _picker = (MudDateRangePicker)value);
            builder.CloseComponent();

            // Both overlap messages depend on the same flag. The error appears above the period
            // summary, and the warning with the overlap dates and day count appears below it.
            if (_dateRangeOverlapError)
            {
                builder.OpenComponent<AlsalioText>(20);
                builder.AddComponentParameter(21, "Typo", Typo.caption);
                builder.AddComponentParameter(22, "FontWeight", TextFontWeight.SemiBold);
                builder.AddComponentParameter(23, "Color", Color.Error);
                builder.AddAttribute(24, "ChildContent", new RenderFragment(text =>
                    text.AddContent(0, "The master date range and the comparison date range should not overlap. Please adjust the date ranges accordingly.")));
                builder.CloseComponent();
            }

            builder.OpenElement(30, "div");
            builder.OpenComponent<AlsalioLabelValuePair>(31);
            builder.AddComponentParameter(32, "Size", Size.Small);
            builder.AddComponentParameter(33, "Label", "Compare account");
            // Period mode compares only the main account, so the summary shows it as the single
            // account for both periods.
            builder.AddComponentParameter(34, "Value", DataViewMaster.Config.Account);
            builder.CloseComponent();
            builder.OpenComponent<AlsalioLabelValuePair>(35);
            builder.AddComponentParameter(36, "Size", Size.Small);
            builder.AddComponentParameter(37, "Label", "Period 1: ");
            builder.AddComponentParameter(38, "Value", _dateRangeWithText.FromDate.ToString("yyyy-MM-dd") + " - " + _dateRangeWithText.ToDate.ToString("yyyy-MM-dd"));
            builder.CloseComponent();
            builder.OpenComponent<AlsalioLabelValuePair>(39);
            builder.AddComponentParameter(40, "Size", Size.Small);
            builder.AddComponentParameter(41, "Label", "Period 2: ");
            builder.AddComponentParameter(42, "Value", _compareDateRange.FromDate.ToString("yyyy-MM-dd") + " - " + _compareDateRange.ToDate.ToString("yyyy-MM-dd"));
            builder.CloseComponent();
            builder.CloseElement();

            if (_dateRangeOverlapError)
            {
                builder.OpenComponent<AlsalioText>(50);
                builder.AddComponentParameter(51, "Typo", Typo.caption);
                builder.AddComponentParameter(52, "FontWeight", TextFontWeight.SemiBold);
                builder.AddComponentParameter(53, "Color", Color.Warning);
                builder.AddAttribute(54, "ChildContent", new RenderFragment(text =>
                {
                    text.AddContent(0, "Overlap date range from ");
                    text.AddContent(1, _overlapStartDate.ToString("yyyy-MM-dd"));
                    text.AddContent(2, " to ");
                    text.AddContent(3, _overlapEndDate.ToString("yyyy-MM-dd"));
                    text.AddContent(4, " for ");
                    // The count is a double. It prints as a whole number only when the two overlap
                    // bounds fall at the same time of day.
                    text.AddContent(5, _numberOfOverlapDays);
                    text.AddContent(6, " days");
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The quick ranges use local DateTime.Now and end today. "Same time last year" moves the
        /// main range back one year instead.
        /// </summary>
        private void RenderPickerActions(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The quick buttons use base sequences 1, 10, 20 and 30 and take five numbers each,
            // all inside the div opened at 0.
            RenderQuickRangeButton(builder, 1, "Same time Last year",
                () => DateRangePickerChanged(new DateRange(_dateRangeWithText.FromDate.AddYears(-1).Date, _dateRangeWithText.ToDate.AddYears(-1).Date)));
            // These three ranges end today. They overlap any main range that reaches into them,
            // which sets the overlap error and disables Confirm in period mode.
            RenderQuickRangeButton(builder, 10, "Last 3 months",
                () => DateRangePickerChanged(new DateRange(DateTime.Now.AddMonths(-3).Date, DateTime.Now.Date)));
            RenderQuickRangeButton(builder, 20, "Last month",
                () => DateRangePickerChanged(new DateRange(DateTime.Now.AddMonths(-1).Date, DateTime.Now.Date)));
            // Last week runs from 7 days back to today, which the overlap count treats as 7 + 1 =
            // 8 days.
            RenderQuickRangeButton(builder, 30, "Last week",
                () => DateRangePickerChanged(new DateRange(DateTime.Now.AddDays(-7).Date, DateTime.Now.Date)));
            builder.CloseElement();

            builder.OpenElement(40, "div");
            // Clear, Cancel and Ok act on the captured picker reference, not on this dialog, and
            // none of them submits anything.
            builder.OpenComponent<MudButton>(41);
            builder.AddComponentParameter(42, "Class", "mr-auto align-self-start");
            builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _picker.ClearAsync(); }));
            builder.AddAttribute(44, "ChildContent", new RenderFragment(text => text.AddContent(0, "Clear")));
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(45);
            // Close(false) discards the pending selection. Close(true) in the Ok button below
            // commits it and raises DateRangeChanged.
            builder.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _picker.CloseAsync(false); }));
            builder.AddAttribute(47, "ChildContent", new RenderFragment(text => text.AddContent(0, "Cancel")));
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(48);
            builder.AddComponentParameter(49, "Color", Color.Primary);
            builder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _picker.CloseAsync(true); }));
            builder.AddAttribute(51, "ChildContent", new RenderFragment(text => text.AddContent(0, "Ok")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void RenderQuickRangeButton(RenderTreeBuilder builder, int sequence, string text, Action onClick)
        {
            // Each quick button uses sequence to sequence + 4, which stays below the next base
            // number.
            builder.OpenComponent<MudButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "mr-auto align-self-start");
            builder.AddComponentParameter(sequence + 2, "Color", Color.Primary);
            builder.AddComponentParameter(sequence + 3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(sequence + 4, "ChildContent", new RenderFragment(content => content.AddContent(0, text)));
            builder.CloseComponent();
        }

        private void RenderConsolidateSection(RenderTreeBuilder builder)
        {
            RenderSectionHeader(builder, AccountIcon, title => title.AddContent(0, "Select accounts"));

            // This grid gets the same list as the compare section. Accounts picked in one display
            // type are therefore still selected after switching to the other.
            builder.OpenComponent<AlsalioAccountGridSelector>(20);
            // Consolidation limits the grid to child accounts and caps the selection at
            // MaxConsolidateNumber from the config, not at the compare configuration's limit.
            builder.AddComponentParameter(21, "IsChildAccountOnly", true);
            builder.AddComponentParameter(22, "InitialSearch", DataViewMaster.Config.Account);
            builder.AddComponentParameter(23, "MaxSelectionNumber", DataViewMaster.Config.MaxConsolidateNumber);
            builder.AddComponentParameter(24, "AccountsSelected", _accountsSelected);
            builder.AddComponentParameter(25, "AccountsSelectedChanged", EventCallback.Factory.Create<List<string>>(this, OnAccountsSelectedChanged));
            builder.CloseComponent();
        }

        private void RenderCompareConfigSection(RenderTreeBuilder builder)
        {
            RenderSectionHeader(builder, ConfigIcon, title => title.AddContent(0, "Select configuration"));

            builder.OpenComponent<MudGrid>(20);
            builder.AddComponentParameter(21, "Spacing", 3);
            builder.AddComponentParameter(22, "Class", "gap-0");
            builder.AddAttribute(23, "ChildContent", new RenderFragment(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "sm", 12);
                grid.AddComponentParameter(2, "md", 12);
                grid.AddAttribute(3, "ChildContent", new RenderFragment(RenderCompareConfigSelect));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCompareConfigSelect(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(paper =>
            {
                paper.OpenComponent<MudSelect<CompareConfiguration>>(0);
                paper.AddComponentParameter(1, "Style", "margin-top: 8px;");
                paper.AddComponentParameter(2, "Label", "Compare");
                paper.AddComponentParameter(3, "Value", _selectedCompareConfig);
                paper.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<CompareConfiguration>(this, OnCompareConfigSelected));
                paper.AddComponentParameter(5, "ToStringFunc", SelectCompareConfigConverter);
                paper.AddComponentParameter(6, "Variant", Variant.Outlined);
                paper.AddComponentParameter(7, "Required", true);
                paper.AddComponentParameter(8, "Margin", Margin.Dense);
                paper.AddAttribute(9, "ChildContent", new RenderFragment(select =>
                {
                    // The items are the configuration objects themselves. The selected Value is
                    // one of these same instances, so it matches an item directly.
                    foreach (var item in AvailableCompareConfig)
                    {
                        select.OpenComponent<MudSelectItem<CompareConfiguration>>(0);
                        select.AddComponentParameter(1, "Value", item);
                        select.AddAttribute(2, "ChildContent", new RenderFragment(text => text.AddContent(0, item.Title)));
                        select.CloseComponent();
                    }
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();

            // The description takes sequences 10 to 15, after the paper's 0 to 2 on this builder.
            if (_selectedCompareConfig is not null)
            {
                RenderDescription(builder, 10, _selectedCompareConfig?.Description);
            }
        }

        private void RenderDialogActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Color", Color.Error);
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(3, "ChildContent", new RenderFragment(text => text.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(4);
            builder.AddComponentParameter(5, "Color", Color.Primary);
            // The Disabled rule below does not read SelectedDisplayType. In the Consolidate
            // display, Confirm still follows the rule for the compare type last chosen in the
            // hidden radio group, such as needing two accounts.
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            // Confirm needs at least two accounts in accounts mode, because the main account alone
            // has nothing to compare against. In period mode it is blocked by the overlap flag.
            builder.AddComponentParameter(7, "Disabled",
                (SelectedCompareType == CompareType.OtherAccounts && _accountsSelected.Count < 2) ||
                (SelectedCompareType == CompareType.OtherPeriods && _dateRangeOverlapError));
            builder.AddAttribute(8, "ChildContent", new RenderFragment(text => text.AddContent(0, "Confirm")));
            builder.CloseComponent();
        }
    }

}
