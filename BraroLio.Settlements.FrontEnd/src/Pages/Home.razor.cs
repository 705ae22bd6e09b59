/*
 * Shows a settlement calendar page for one organisation, participant and year, taking those three
 * from the route and reloading its data each time parameters are set. OnParametersSetAsync fetches
 * participant codes, org options and weekly calendar items from the settlement service. It then
 * picks a year and a participant from its own lists and, when participants exist, builds a
 * HomeViewModel from them. HomeViewModel turns the calendar items into recent cases, pending
 * statements, a per-week table and a month-by-day calendar, with CaseInfo, WeekItem, MonthData,
 * DayData and DayItem as their rows. The two dropdowns in the title bar change the URL rather than
 * the data, so new choices flow back through OnParametersSetAsync, and BuildRenderTree hands the
 * one model to all three tabs.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor; //Used for Avatar colors.
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Settlements.FrontEnd.Pages.HomeComponents;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages
{
    /// <summary>
    /// Two routes reach the page, and the longer one carries optional participant and year
    /// segments. Route values bind to ParticipantCode and Year by name regardless of case, and
    /// route matching also ignores case, so the lowercase URLs built by the navigation handlers
    /// still reach this page.
    /// </summary>
    [Authorize]
    [Route($"/Org/{{OrgCode}}/settlements/Home/{{participantCode?}}/{{year?}}")]
    [Route($"/Org/{{OrgCode}}/settlements")]
    public class Home : ComponentBase
    {
        /// <summary>
        /// Filled from the route's OrgCode segment; it goes into every link the model builds and is
        /// passed as the Org parameter of the secure page wrapper.
        /// </summary>
        [Parameter] public string OrgCode { get; set; } = string.Empty;
        /// <summary>
        /// Raw participant from the URL; it is copied into _participantCode only when it appears in
        /// the participant list the service returns.
        /// </summary>
        [Parameter] public string? ParticipantCode { get; set; } 
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        /// <summary>
        /// Raw year segment, kept as text so OnParametersSetAsync can compare it with the strings
        /// in _yearList.
        /// </summary>
        [Parameter] public string? Year { get; set; }
        /// <summary>
        /// SettlementService is fetched from this provider at the start of every
        /// OnParametersSetAsync call rather than injected, so it has no value before the first
        /// parameter set.
        /// </summary>
        [Inject] private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
        private ISettlementService SettlementService { get; set; } = null!;

        /// <summary>
        /// Options for the participant dropdown, replaced on every load; when it comes back empty
        /// no participant is chosen and the model is not rebuilt.
        /// </summary>
        List<string> _participantList = [];
        /// <summary>
        /// Three year strings, built once in OnInitialized, that fill the year dropdown and also
        /// decide which URL years are accepted.
        /// </summary>
        private List<string> _yearList = new ();
        /// <summary>
        /// _participantCode and _selectedYear hold the current choice; the dropdowns show them and
        /// the navigation URLs are built from them.
        /// </summary>
        private string _participantCode = string.Empty;
        private string _selectedYear = string.Empty;

        /// <summary>
        /// Parses _selectedYear and keeps only values from 1 to 9998, returning 0 for anything
        /// else: "500" gives 500, while "abc", "-3" and "10000" all give 0. The HomeViewModel
        /// constructor passes this number to DateTime and DateOnly constructors, which accept years
        /// 1 through 9999 only.
        /// </summary>
        int SelectedYearInt()
	{
            if (int.TryParse(_selectedYear, out var year))
            {
		if (year <= 0 || year >= 9999) return 0;

                return year;
            }
            return 0;
        }


	/// <summary>
	/// Starts as an empty view model, so the tabs render with empty lists until data loads, and
	/// keep the previous model when the participant list comes back empty.
	/// </summary>
	HomeViewModel _model = new ();

        /// <summary>
        /// Calendar items from the last load, reused by SelectedYearChanged when it rebuilds the
        /// model before new data arrives.
        /// </summary>
        List<CalendarItem> _calendarData = [];

        /// <summary>
        /// Org options from the last load; their SystemStartDate limits which weeks can reach the
        /// Recent and Pending lists.
        /// </summary>
        OrgOption _orgOptions = new();

        /// <summary>
        /// Non-empty text makes the header error message visible; it is cleared at the start of
        /// each load.
        /// </summary>
        string _errorMessage = string.Empty;

        /// <summary>
        /// Runs once per component instance, before the first OnParametersSetAsync, and fixes the
        /// year choices to the previous, current and next year by the local clock. The
        /// _selectedYear set here is overwritten by the first parameter set in any case.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            var year = DateTime.Now.Year;

            _yearList =
            [
                (year - 1).ToString(),
                year.ToString(),
                (year + 1).ToString()
            ];

            _selectedYear = year.ToString();
        }

        /// <summary>
        /// Runs on first render and again whenever route parameters change, including after the
        /// dropdown handlers navigate, so every selection reloads participant codes, org options
        /// and calendar data. The year and participant must be settled before GetSettlementsWeeks
        /// is called with them, and the model is built only after the calendar data arrives.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            SettlementService = await SettlementClient.GetSettlementService();
            try
            {
                // Cleared first so that a message left by a failed load disappears once a later
                // load succeeds.
                _errorMessage = string.Empty;
                _participantList = await SettlementService.ParticipantCodes();
                _orgOptions      = await SettlementService.GetOrgOptions();

                // A URL year is kept only if it parses and its exact text is one of the three
                // entries in _yearList; otherwise the current year is used. For example "05"
                // parses to 5 but is not in the list, so it falls back, and a missing year segment
                // leaves Year null, which fails TryParse and falls back too.
                if (int.TryParse(Year, out var yearFromUrl))
                {
                    if (_yearList.Contains(Year!))
                    {
                        _selectedYear = yearFromUrl.ToString();
                    }
                    else
                    {
                        _selectedYear = DateTime.Now.Year.ToString();
                    }
                }
                else
                {
                    _selectedYear = DateTime.Now.Year.ToString();
                }

                // With no participants nothing more is loaded, and _model and _calendarData keep
                // whatever they held before.
                if (_participantList.Count > 0)
                {
                    // An unknown or missing participant from the URL falls back to the first code
                    // the service returned.
                    if (ParticipantCode != null && _participantList.Contains(ParticipantCode))
                    {
                        _participantCode = ParticipantCode;
                    }
                    else
                    {
                        _participantCode = _participantList[0];
                    }

                    // Weekly data is fetched for the chosen participant and year, and the model
                    // then derives the content of every tab from it.
                    _calendarData = await SettlementService.GetSettlementsWeeks(_participantCode, SelectedYearInt());
                    _model = new HomeViewModel(OrgCode, _participantCode, SelectedYearInt(), _calendarData, _orgOptions);
                }
            }
            catch (Exception)
            {
                // Any exception from the service calls or the model constructor ends up here;
                // fields assigned before the failure keep their new values and only the message is
                // added.
                _errorMessage = "Error loading Settlements Calendar. Please try again later.";
            }
        }

        /// <summary>
        /// Called by the participant dropdown. It navigates instead of loading directly, replacing
        /// the current history entry rather than adding one. The new URL has no year segment, so
        /// the reload in OnParametersSetAsync returns to the current year.
        /// </summary>
        private void ParticipantChangedEvent(string newValue)
        {
            // Reselecting the current value does nothing, so no navigation or reload happens.
            if (newValue != _participantCode)
            {
            _participantCode = newValue;
            NavigationManager.NavigateTo($"/org/{OrgCode}/settlements/home/{_participantCode}", false, true);
            }
        }

        /// <summary>
        /// Called by the year dropdown. It rebuilds the model from the calendar data already held
        /// for the current participant and also navigates to a URL carrying the year, which
        /// triggers OnParametersSetAsync to fetch data for that year and rebuild the model from it.
        /// </summary>
        private void SelectedYearChanged(string newValue)
        {
            // Reselecting the current year skips both the navigation and the rebuild.
            if (newValue != _selectedYear)
            {
            _selectedYear = newValue;
            NavigationManager.NavigateTo($"/org/{OrgCode}/settlements/home/{_participantCode}/{_selectedYear}", false, true);
            _model = new HomeViewModel(OrgCode, _participantCode, SelectedYearInt(), _calendarData, _orgOptions);
	    }
	}

        /// <summary>
        /// Builds the page in code instead of markup. Sequence numbers are fixed literals rising in
        /// source order, which the renderer uses to match elements between renders; gaps are
        /// allowed, but the numbers must not be computed or reordered. The secure page wrapper
        /// receives the org, a resource path and read permission, and everything else renders as
        /// its child content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/settlement");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(secureBuilder =>
            {
                secureBuilder.OpenComponent<AlsalioPage>(5);
                secureBuilder.AddComponentParameter(6, "Title", "Settlements");
                secureBuilder.AddComponentParameter(7, "SubTitle", "Current Settlements Calendar");
                secureBuilder.AddComponentParameter(8, "MinHeight", "82vh");
                secureBuilder.AddAttribute(9, "HeaderContent", (RenderFragment)(headerBuilder =>
                {
                    // The error component always renders and is shown or hidden through its
                    // Visible parameter.
                    headerBuilder.OpenComponent<AlsalioErrorMessage>(10);
                    headerBuilder.AddComponentParameter(11, "Message", _errorMessage);
                    headerBuilder.AddComponentParameter(12, "Size", AlsalioErrorMessage.ErrorSize.Small);
                    headerBuilder.AddComponentParameter(13, "Visible", !string.IsNullOrEmpty(_errorMessage));
                    headerBuilder.CloseComponent();
                }));
                secureBuilder.AddAttribute(14, "TitleRightContent", (RenderFragment)(titleBuilder =>
                {
                    // The title-right content holds the two dropdowns in a row. Their ValueChanged
                    // callbacks are created with this component as the receiver, so the component
                    // re-renders after each handler runs.
                    titleBuilder.OpenComponent<MudStack>(15);
                    titleBuilder.AddComponentParameter(16, "Row", true);
                    titleBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<AlsalioSelectSimpleStringList>(18);
                        stackBuilder.AddComponentParameter(19, "Items", _yearList);
                        stackBuilder.AddComponentParameter(20, "Value", _selectedYear);
                        stackBuilder.AddComponentParameter(21, "Label", "Year");
                        stackBuilder.AddComponentParameter(22, "MarginTop", 0);
                        stackBuilder.AddComponentParameter(23, "WidthInChars", 10);
                        stackBuilder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, SelectedYearChanged));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<AlsalioSelectSimpleStringList>(26);
                        stackBuilder.AddComponentParameter(27, "Label", "Participant Code");
                        stackBuilder.AddComponentParameter(28, "Items", _participantList);
                        stackBuilder.AddComponentParameter(29, "Value", _participantCode);
                        stackBuilder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, ParticipantChangedEvent));
                        stackBuilder.AddComponentParameter(31, "WidthInChars", 10);
                        stackBuilder.AddComponentParameter(32, "MarginTop", 0);
                        stackBuilder.CloseComponent();
                    }));
                    titleBuilder.CloseComponent();
                }));
                secureBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(pageBuilder =>
                {
                    // The three tabs each get the same _model instance, so one rebuild of the
                    // model updates all of them.
                    pageBuilder.OpenComponent<AlsalioTabSet>(34);
                    pageBuilder.AddComponentParameter(35, "MinHeightViewPortPercentage", 76);
                    pageBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(tabSetBuilder =>
                    {
                        tabSetBuilder.OpenComponent<AlsalioTab>(37);
                        tabSetBuilder.AddComponentParameter(38, "Title", "Current");
                        tabSetBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(tabBuilder =>
                        {
                            tabBuilder.OpenComponent<CalendarDetailPane>(40);
                            tabBuilder.AddComponentParameter(41, "Model", _model);
                            tabBuilder.CloseComponent();
                        }));
                        tabSetBuilder.CloseComponent();

                        tabSetBuilder.OpenComponent<AlsalioTab>(43);
                        tabSetBuilder.AddComponentParameter(44, "Title", "Cases");
                        tabSetBuilder.AddAttribute(45, "ChildContent", (RenderFragment)(tabBuilder =>
                        {
                            tabBuilder.OpenComponent<CalendarByWeekPane>(46);
                            tabBuilder.AddComponentParameter(47, "Model", _model);
                            tabBuilder.CloseComponent();
                        }));
                        tabSetBuilder.CloseComponent();

                        tabSetBuilder.OpenComponent<AlsalioTab>(49);
                        tabSetBuilder.AddComponentParameter(50, "Title", "Calendar");
                        tabSetBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(tabBuilder =>
                        {
                            tabBuilder.OpenComponent<CalendarByDatePane>(52);
                            tabBuilder.AddComponentParameter(53, "Model", _model);
                            tabBuilder.CloseComponent();
                        }));
                        tabSetBuilder.CloseComponent();
                    }));
                    pageBuilder.CloseComponent();
                }));
                secureBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Built once per load from the calendar items and read by the panes; the constructor fills
        /// every derived list, and nothing refreshes them afterwards.
        /// </summary>
        public class HomeViewModel
        {
            /// <summary>
            /// Empty model used before any data loads; its lists stay empty.
            /// </summary>
            public HomeViewModel()
            {
                ParticipantCode = string.Empty;
                OrgCode = string.Empty;
                SelectedYear = 0;
            }
            /// <summary>
            /// Builds four views from the same data. A flat list pairs each calendar item with each
            /// of its four statement dates. Recent and Pending come from a window of that list
            /// around today, Weeks from the items of the selected year, and CalendarData from a
            /// day-by-day scan of the selected year. An empty dtoCalendarInfo returns just after
            /// the three codes are set, leaving every list empty.
            /// </summary>
            public HomeViewModel(string orgCode, string participantCode, int selectedYear,
                    List<CalendarItem> dtoCalendarInfo, OrgOption orgOption)
            {
                ParticipantCode = participantCode;
                SelectedYear = selectedYear;
                OrgCode = orgCode;
                {
                    if (!dtoCalendarInfo.Any()) return;

                    // Today is read once, so the window bounds stay the same for the whole loop.
                    var today = DateTime.Today;

                    // Each item yields four entries, one per SettlementCaseType, each with the
                    // matching statement date, so n items give up to 4n entries. Union drops
                    // entries that are equal as records, but entries from different selects carry
                    // different EntryType values and so never merge with each other.
                    var list = dtoCalendarInfo.Select(x => new CalDateIndexEntry(
                                x.PreliminaryStatementDate,
                                SettlementCaseType.Preliminary, x)).
                        Union(dtoCalendarInfo.Select(x =>
                                new CalDateIndexEntry(x.FinalStatementDate,
                                    SettlementCaseType.Final, x))).
                        Union(dtoCalendarInfo.Select(x =>
                                new CalDateIndexEntry(x.Revision1StatementDate,
                                    SettlementCaseType.Rev1, x))).
                        Union(dtoCalendarInfo.Select(x =>
                                new CalDateIndexEntry(x.Revision2StatementDate,
                                    SettlementCaseType.Rev2, x))).
                        ToList();

                    //do not include cases that are not in the system yet.
                    foreach(var item in list.Where(x => x.Date >= today.AddDays(-28) && x.Date < today.AddDays(14) && x.Entry.Enddate >= orgOption.SystemStartDate).OrderBy(x => x.Date))
                        { 
                             // The loop covers entries dated from 28 days before today up to, but
                             // not including, 14 days after it, whose week ends on or after
                             // SystemStartDate, in date order. If today is day 100 of the year,
                             // days 72 through 113 are included. Each entry gets a CaseInfo, and
                             // its SettlementCase decides which list the entry joins.
                             var info = GetCaseInfo(item.Entry, item.EntryType, OrgCode);            
                             if (info.SettlementCase != null) //if there is a case then it goes into the Recent list
                             {
                                 // Recent works as a sliding window of four. Entries arrive in
                                 // date order and the oldest is dropped when the list is full, so
                                 // it ends with the four latest-dated entries that have cases:
                                 // with six such entries d1 to d6 it holds d3 to d6.
                                 if (Recent.Count >= 4)
                                 {
                                     Recent.RemoveAt(0);
                                 }
                            Recent.Add(info);
                        } 
                        else //No case, could be no Relevant statement, or Energy Market Process has not happended for Period. 
                        { 
                            // Pending keeps the first four entries without a case, which by date
                            // order are the earliest ones; later ones are skipped.
                            if (Pending.Count < 4)
                            {
                                Pending.Add(info);
                            }
                        }
                    }
                    // Only items whose ContractYear equals the selected year become rows, sorted
                    // by week number. Items from other years still feed Recent, Pending and the
                    // calendar markers.
                    foreach (var cal in dtoCalendarInfo.Where(x=>x.ContractYear == selectedYear).OrderBy(x => x.Weekno))
                    {
                        // Month is the full name, in the current culture, of the month holding the
                        // week's end date, so a week spanning two months is listed under the later
                        // one. Each due date is cut to its day, and all four CaseInfo values are
                        // built even when no case exists.
                        var week = new WeekItem()
                        {
                            Year = cal.ContractYear,
                            Week = cal.Weekno,
                            Month = cal.Enddate.ToString("MMMM"),
                            From = DateOnly(cal.Startdate),
                            To = DateOnly(cal.Enddate),
                            PrelimDue = DateOnly(cal.PreliminaryStatementDate),
                            FinalDue = DateOnly(cal.FinalStatementDate),
                            PaymentDue = DateOnly(cal.PaymentDate),
                            Rev1Due = DateOnly(cal.Revision1StatementDate),
                            Rev2Due = DateOnly(cal.Revision2StatementDate),
                            PrelimCase = GetCaseInfo(cal, SettlementCaseType.Preliminary, OrgCode),
                            FinalCase = GetCaseInfo(cal, SettlementCaseType.Final, OrgCode),
                            Rev1Case = GetCaseInfo(cal, SettlementCaseType.Rev1, OrgCode),
                            Rev2Case = GetCaseInfo(cal, SettlementCaseType.Rev2, OrgCode),
                            OrgCode = OrgCode,
                            ParticipantCode = cal.ParticipantCode
                        };

                        Weeks.Add(week);
                    }

                    // Once dtoCalendarInfo is non-empty, CalendarData always gets twelve months
                    // holding every day of the selected year. For each day the loop scans the flat
                    // list and the items twice, so the work grows with the number of days times
                    // the number of items.
                    for (int i = 1; i <= 12; i++)
                    {
                        var monthData = new MonthData
                        {
                            Year = selectedYear,
                            Month = i,
                            MonthName = new DateTime(selectedYear, i, 1).ToString("MMMM"),
                            Days = new List<DayData>()
                        };
                        CalendarData.Add(monthData);
                        for (int j = 1; j <= DateTime.DaysInMonth(selectedYear, i); j++)
                        {
                            var dayInformation = new DayData()
                            {
                                Day = new DateOnly(selectedYear, i, j),
                                DayNumber = j,
                                Items = new List<DayItem>()
                            };

                            monthData.Days.Add(dayInformation);

                            // Statement entries for the day come first, in list order. Union keeps
                            // the order of its inputs, so all preliminary entries come before any
                            // final ones, then rev1, then rev2.
                            foreach (var item in list.Where(x => DateOnly(x.Date) == dayInformation.Day))
                            {
                                var info = GetCaseInfo(item.Entry, item.EntryType, OrgCode);
                                var dayItem = new DayItem();
                                // For example, a final statement for week 7 gives the text "Fnl-7"
                                // and the class "final".
                                var prefix = item.EntryType switch
                                {
                                    SettlementCaseType.Preliminary => $"Pre-{item.Entry.Weekno}",
                                    SettlementCaseType.Final => $"Fnl-{item.Entry.Weekno}",
                                    SettlementCaseType.Rev1 => $"Rv1-{item.Entry.Weekno}",
                                    SettlementCaseType.Rev2 => $"Rv2-{item.Entry.Weekno}",
                                    _ => ""
                                };

                                var css = item.EntryType switch
                                {
                                    SettlementCaseType.Preliminary => "prelim",
                                    SettlementCaseType.Final => "final",
                                    SettlementCaseType.Rev1 => "rev1",
                                    SettlementCaseType.Rev2 => "rev2",
                                    _ => ""
                                };
                                dayItem.Text = prefix;
                                dayItem.ItemClass = css;
			                    // The link goes to the case when one exists and to the week page
			                    // otherwise, the same rule GetCaseInfo uses for Url.
			                    dayItem.Link = info?.SettlementCase != null ? GetCaseHref(OrgCode, ParticipantCode, (int)info.SettlementCase) : GetWeekHref(OrgCode, ParticipantCode, item.Entry.ContractYear, item.Entry.Weekno);
                                dayInformation.Items.Add(dayItem);
                            }
                            // Week end and week start markers follow the statement entries, so a
                            // day reads statements, then End- markers, then Start- markers; these
                            // markers link only to the week page.
                            foreach (var item in dtoCalendarInfo.Where(x => DateOnly(x.Enddate) == dayInformation.Day))
                            {
                                var dayItem = new DayItem
                                {
                                    Text = $"End-{item.Weekno}",
                                    ItemClass = "endweek",
                                    Link = GetWeekHref(OrgCode, participantCode, item.ContractYear, item.Weekno)
                                };
                                dayInformation.Items.Add(dayItem);
                            }

                            foreach (var item in dtoCalendarInfo.Where(x => DateOnly(x.Startdate) == dayInformation.Day))
                            {
                                var dayItem = new DayItem
                                {
                                    Text = $"Start-{item.Weekno}",
                                    ItemClass = "startweek",
                                    Link = GetWeekHref(OrgCode, participantCode, item.ContractYear, item.Weekno)
                                };
                                dayInformation.Items.Add(dayItem);
                            }
                        }
                    }
                }
            }
            //Caseinfo holds the Settlement Case (DTO) if one exists already.
            //The Settlement Case holds information that allows the pages to show if the case is in tolerance, and if
            //it has been completed.
            //This method wraps the CaseDataDto in a simpler model that the razor page binds to.
            private static CaseInfo GetCaseInfo(CalendarItem cal, SettlementCaseType type, string orgCode)
            {
                // Takes the first case whose run status code matches the type, as mapped by
                // EnumCaseRunStatusCode4SettlementCaseType. When none matches, the case fields
                // stay null or false and ProcessingStatus becomes -1; the CaseInfo colour methods
                // test SettlementCase first, so they never read that -1. DueDate is the statement
                // date for the type, or DateTime.MinValue for values outside the four named ones.
                var aCaseDto = cal.Cases.Where(x => x.RunStatusCodeEnum == EnumCaseRunStatusCode4SettlementCaseType(type)).FirstOrDefault(); 
                var info = new CaseInfo()
                {
                    SettlementCase = aCaseDto?.SettlementCase,
                    FromDate = cal.Startdate,
                    ToDate = cal.Enddate,
                    WeekNo = cal.Weekno,
                    Year = cal.ContractYear,
                    Type = type,
                    ProcessingStatus = aCaseDto?.ProcessingStatus ?? -1,
                    WithInTolerance = aCaseDto?.WithInTolerance ?? false,
                    Status = SettlementCaseType2String(type),
                    MWh = aCaseDto?.TotalSettlementMwh,
                    Dollars = aCaseDto?.TotalSettlementDraveDorst,
                    DiffMWh = aCaseDto?.DiffMwh,
                    DueDate = type switch
                    {
                        SettlementCaseType.Preliminary => cal.PreliminaryStatementDate,
                        SettlementCaseType.Final => cal.FinalStatementDate,
                        SettlementCaseType.Rev1 => cal.Revision1StatementDate,
                        SettlementCaseType.Rev2 => cal.Revision2StatementDate,
                        _ => DateTime.MinValue
                    }
                };
                // Url points to the case page when a case id exists, and otherwise to the week
                // page for the item's participant, year and week.
                if (info.SettlementCase != null)
                {
                    info.Url = GetCaseHref(orgCode, cal.ParticipantCode, (int)info.SettlementCase);
                }
                else
                {
		    info.Url = GetWeekHref(orgCode, cal.ParticipantCode, cal.ContractYear, cal.Weekno);
                }

                // CssClass uses the same class names as the statement entries in the calendar.
                info.CssClass = type switch
                {
                                        SettlementCaseType.Preliminary => "prelim",
                                        SettlementCaseType.Final => "final",
                                        SettlementCaseType.Rev1 => "rev1",
                                        SettlementCaseType.Rev2 => "rev2",
                                        _ => ""
                };

                return info;
            }

            /// <summary>
            /// Converrts a BraroLio.Case Settlements Type into the Settlement EnumCaseRunStatusCode
            /// </summary>
            /// <param name="type">User interface SettlementCaseType</param>
            /// <returns>EnumCaseRunStatusCode</returns>
            private static EnumCaseRunstatusCode EnumCaseRunStatusCode4SettlementCaseType(SettlementCaseType type)
            {
                 // Maps each statement type to the run status code of its statement run, so
                 // GetCaseInfo can pick out the case for that run; values outside the enum map to
                 // NoData.
                 return type switch
                    {
                        SettlementCaseType.Preliminary => EnumCaseRunstatusCode.StmAvailPrelimRun,
                        SettlementCaseType.Final => EnumCaseRunstatusCode.StmAvailFinalRun,
                        SettlementCaseType.Rev1 => EnumCaseRunstatusCode.StmAvailRev1Run,
                        SettlementCaseType.Rev2 => EnumCaseRunstatusCode.StmAvailRev2Run,
                        _ => EnumCaseRunstatusCode.NoData //you should never get here.
                    };
            }
            /// <summary>
            /// Generates a URL link to the Settlement Week 'SettlementWeek'
            /// </summary>
            /// <param name="orgCode"></param>
            /// <param name="participantCode"></param>
            /// <param name="year"></param>
            /// <param name="week"></param>
            /// <returns></returns>
            public static string GetWeekHref(string orgCode, string participantCode, int year, int week) 
            {
                                // With orgCode "o", participant "p", year 5 and week 12 this gives
                                // "/org/o/settlements/week/p/5/12"; the parts are inserted as they
                                // are, without escaping.
                                return $"/org/{orgCode}/settlements/week/{participantCode}/{year}/{week}";
            }
            /// <summary>
            /// Generates a URL link to the Settlement Case 'SettlementCase'
            /// </summary>
            /// <param name="orgCode"></param>
            /// <param name="participantCode"></param>
            /// <param name="settlementCase"></param>
            /// <returns></returns>
            public static string GetCaseHref(string orgCode, string participantCode, int settlementCase) 
            {
                // With orgCode "o", participant "p" and case 42 this gives
                // "/org/o/settlements/case/p/42".
                return $"/org/{orgCode}/settlements/case/{participantCode}/{settlementCase}";
            }

            /// <summary>
            /// Helper method needed for display
            /// </summary>
            /// <param name="type"></param>
            /// <returns>Stringispresentation of type</returns>
            private static string SettlementCaseType2String(SettlementCaseType type)
            {
                // The first letter of these strings becomes AvatarText, so Rev1 and Rev2 both show
                // "R".
                return type switch
                    {
                        SettlementCaseType.Preliminary => "Prelim",
                        SettlementCaseType.Final => "Final",
                        SettlementCaseType.Rev1 => "Rev1",
                        SettlementCaseType.Rev2 => "Rev2",
                        _ => "Unknown"
                    };
            }

            /// <summary>
            /// The three codes are init-only, set by a constructor and fixed afterwards.
            /// </summary>
            public string ParticipantCode { get; init; }
            public string OrgCode { get; init; } //Needed for the href
            public int SelectedYear { get; init; }

            /// <summary>
            /// Recent and Pending each hold at most four entries, a limit the constructor enforces
            /// as it fills them.
            /// </summary>
            public List<CaseInfo> Recent { get; set; } = [];
            public List<CaseInfo> Pending { get; set; } = [];
            public List<WeekItem> Weeks { get; set; } = [];
            public List<MonthData> CalendarData { get; set; } = []; //Used for the calendar pane

            /// <summary>
            /// Used as the Linq Select return type. Because LINQ is being used to extract data from the
            /// List<CalendarItem>, we need this type to provide access to the original enumeration data
            /// </summary>
            /// <param name="Date"></param>
            /// <param name="EntryType"></param>
            /// <param name="Entry"></param>
            public record CalDateIndexEntry(DateTime Date, SettlementCaseType EntryType, CalendarItem Entry);


            /// <summary>
            /// Drops the time part so that dates compare by day. The method shares its name with
            /// the DateOnly type, so a call like DateOnly(x) resolves here while new DateOnly(...)
            /// still builds the type.
            /// </summary>
            private static DateOnly DateOnly(DateTime dt)
            {
                return new DateOnly(dt.Year, dt.Month, dt.Day);
            }

            /// <summary>
            /// Used to aggregate the different option eneded for the displayed case information on the HomeView page.
            /// For Cases: SettlementCase not NUll. Wk<WeekNo> <Type> <From>to<To> <AvatarCanUsedForMarginError> <Settlements> $ <SettlementCost>
            ///            clicking on the row takes us to the SettlementCase page, with SettlementCase as context.
            /// For upcommings: WeekNo is set, and dates
            /// </summary>
            public class CaseInfo
            {
                  ///<summary>
                 ///Used to get the information need to fill the display grid.
                 /// </summary>
                public int? SettlementCase { get; set; }
		        /// <summary>
		        //Status
		        //Prelim, Final, Rev1, Rev2
		        //Used to display the case type
		        /// </summary>
                public string Status { get; set; } = string.Empty;
		        /// <summary>
		        //Link to the case, or to the week when there is no case yet
		        /// </summary>
                public string Url { get; set; } = string.Empty;
		        /// <summary>
		        //Start date of case
		        /// </summary>
                public DateTime FromDate { get; set; }
                /// <summary>
                //End date of case
                /// </summary>
                public DateTime ToDate { get; set; }

                /// <summary>
                //Type of the case
                /// </summary>
                public SettlementCaseType Type { get; set; }
                /// <summary>
                /// First character of Status, such as "F" for a final case, or "?" when Status is
                /// empty.
                /// </summary>
                public string AvatarText                 
                {
                    get
                    {
                        return Status.Length > 0 ? Status.Substring(0, 1) : "?";
                    }

                }
                /// <summary>
                /// No case gives Info. A case with ProcessingStatus below 100 gives Warning, and
                /// one at 100 or more gives Success when within tolerance and Error otherwise; for
                /// example, ProcessingStatus 100 with WithInTolerance false gives Error.
                /// </summary>
                public Color AvatarColor()
                {
                    if (SettlementCase != null)
                    {
                        if (ProcessingStatus < 100)
                            return Color.Warning;
                        else
                            return WithInTolerance ? Color.Success : Color.Error;
                    }
                    return Color.Info;
                }
                public string AvatarCss()
                {
                    if (SettlementCase != null)
                    {
                        if (ProcessingStatus < 100)
                            return "";
                        else
                            return WithInTolerance ? "" : "";
                    }
                    return "";
                }
                /// <summary>
                /// Class names follow the same three-way split as AvatarColor: purple below 100,
                /// green or red from 100 up depending on tolerance, and light blue without a case.
                /// </summary>
                public string AvatarClass()
                {
                    if (SettlementCase != null)
                    {
                        if (ProcessingStatus < 100)
                            return "purple accent-3";
                        else
                            return WithInTolerance ? "green accent-4" : "red accent-4";
                    }
                    return "light-blue accent-4";
                }
                /// <summary>
                /// Inline background style for a week cell, using the same split; no case gives an
                /// empty style.
                /// </summary>
                public string WeekCellCss()
                {
                    if (SettlementCase != null)
                    {
                        if (ProcessingStatus < 100)
                            return "background-color: #F3E5F5";
                        else
                            return WithInTolerance ? "background-color: #E8F5E9" : "background-color: #FFEBEE";
                    }
                    return "";
                }

                public int Year { get; set; }
                public int WeekNo { get; set; }
                public string WeekText
                {
                    // For WeekNo 12 and Year 5 this reads "Wk12-5".
                    get { return $"Wk{WeekNo}-{Year}"; }
                }
                public decimal? MWh { get; set; }
                
                public decimal? DiffMWh { get; set; }
                /// <summary>
                /// Whole numbers with group separators from the current culture, rounded, so
                /// 1234567.8 becomes "1,234,568" under an English culture; a null value shows "?".
                /// </summary>
                public string MWhText {get 
                        { return this.MWh.HasValue ? String.Format("{0:#,##0}", this.MWh.Value) : "?";  }                        
                }
                public string DiffMWhText {get 
                        { return this.DiffMWh.HasValue ? String.Format("{0:#,##0}", this.DiffMWh.Value) : "?";  }                        
                }
                public decimal? Dollars { get; set; }
                /// <summary>
                /// Passes the "C0" format to CurrencyHelper; a null value shows "?".
                /// </summary>
                public string DollarsText {get 
                        { return this.Dollars.HasValue ? CurrencyHelper.FormatCurrency(this.Dollars.Value, "C0") : "?"; }
                }

                public String CssClass {get;set;} = String.Empty;

                public DateTime DueDate { get; set;  }
                public bool WithInTolerance { get; set; }
                /// <summary>
                /// Set to -1 when no case exists; the colour methods split on whether it is below
                /// 100.
                /// </summary>
                public int ProcessingStatus { get; set; }
            }

            /// <summary>
            /// One row of the weekly table. Its dates are day-only, and WeekHref is rebuilt from
            /// the row's own fields on each read.
            /// </summary>
            public class WeekItem
            {
                public int Year { get; set; }
                public int Week { get; set; }
                public string Month { get; set; } = string.Empty;
                public DateOnly From { get; set; }
                public DateOnly To { get; set; }
                public DateOnly PrelimDue { get; set; }
                public DateOnly FinalDue { get; set; }
                public DateOnly PaymentDue { get; set; }
                public DateOnly Rev1Due { get; set; }
                public DateOnly Rev2Due { get; set; }
                public CaseInfo? PrelimCase { get; set; }
                public CaseInfo? FinalCase { get; set; }
                public CaseInfo? Rev1Case { get; set; }
                public CaseInfo? Rev2Case { get; set; }
                public string WeekHref
                {
                    get { return GetWeekHref(OrgCode, ParticipantCode, Year, Week);}
                }
                public string OrgCode { get; set; } = string.Empty;
                public string ParticipantCode { get; set; } = string.Empty;
            }
            /// <summary>
            /// One month of CalendarData; Days holds every day of that month in order.
            /// </summary>
            public class MonthData
            {
                public int Year { get; set; }
                public int Month { get; set; }
                public string MonthName { get; set; } = string.Empty;
                public List<DayData> Days { get; set; } = [];
            }

            public class DayData
            {
                public DateOnly Day { get; set; }
                /// <summary>
                /// Full weekday name in the current culture. DayShort takes its first letter, so
                /// Saturday and Sunday both give "S" in English.
                /// </summary>
                public string DayName { get{ return Day.ToString("dddd");} }
                public string DayShort {get 
		    { return !string.IsNullOrEmpty(DayName) ? DayName.Substring(0, 1) : string.Empty; } 
		}
                public int DayNumber { get; set; }
                public string DayNumberString { get{return DayNumber.ToString();}}
                /// <summary>
                /// Builds a class list: "day-today " with a trailing space when the day is today,
                /// followed by exactly one of day-sun, day-sat or day-week. A Saturday that is
                /// today gives "day-today day-sat".
                /// </summary>
                public string Css()
                {
                    var css = string.Empty;
                    if (Day == DateOnly(DateTime.Today))
                    {
                        css += "day-today ";
                    }

                    if (Day.DayOfWeek == DayOfWeek.Sunday)
                    {
                        css += "day-sun";
                    }
                    else if (Day.DayOfWeek == DayOfWeek.Saturday)
                    {
                        css += "day-sat";
                    }
                    else
                    {
                        css += "day-week";
                    }
          
                    return css;
                }

                public List<DayItem> Items { get; set; } = [];
            }

            /// <summary>
            /// One marker in a calendar day; the constructor sets Text, ItemClass and Link, and
            /// CellClass stays at its empty default.
            /// </summary>
            public class DayItem
            {
                public string Text { get; set; } = string.Empty;
                public string CellClass { get; set; } = String.Empty;
                public string Link { get; set; } = String.Empty;
                public string ItemClass { get; set; } = string.Empty;
            }
            
            /// <summary>
            /// The four statement kinds. Every switch over this enum handles these four and has a
            /// fallback arm for any other value.
            /// </summary>
            public enum SettlementCaseType { Preliminary, Final, Rev1, Rev2 }


        }
    }
}
