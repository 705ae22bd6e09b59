/*
 * Runs a dialog for picking a date range and a data interval, and returns both through the
 * cascaded dialog instance when the user submits. OnParametersSet seeds the current range and
 * interval from the incoming parameters. It then matches them against the preset lists, which sets
 * the selected radio options and the picker. It also narrows the offered intervals by the selector
 * type and account level. The change handlers update `_range`, `_interval` and the selection
 * strings, and each range change resets the interval choice to "auto". Submit resolves "auto" to a
 * concrete interval from the final range before closing.
 */
using MudBlazor;
using MudBlazor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Controls.DataService;

    public partial class DataServiceTimeSelectorDialog : AlsalioControlComponentBase
    {
        /// <summary>
        /// Supplied by the enclosing MudBlazor dialog; Submit closes it with the result and Cancel
        /// cancels it.
        /// </summary>
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = default!;

        [Parameter] public string Duration { get; set; } = default!;

        [Parameter] public DateTime? FromDate { get; set; } = default!;

        [Parameter] public DateTime? ToDate { get; set; } = default!;

        [Parameter] public int? Interval { get; set; } = default!;

        [Parameter] public DateTimePeriods? Period { get; set; } = default!;

        [Parameter] public int MinimumIntervalPeriod { get; set; } = default!;

        [Parameter] public int MinimumInterval { get; set; } = default!;

        [Parameter] public string Message { get; set; } = default!;

        /// <summary>
        /// Preset ranges offered as radio options; `ComparisonValues` is built from these `Value`
        /// strings in the same order, and the radio handler relies on matching indexes between the
        /// two.
        /// </summary>
        private readonly static List<DateTimeSelectItem> DefaultDateRangeItems = new()
        {
            new DateTimeSelectItem
            {
            Name = "Last 12 Months",
            Value = "last 12 months",
            Column = 0,
            CompareValue = 12
            },
            new DateTimeSelectItem
            {
                Name = "Last 6 Months",
            Value = "last 6 months",
            Column = 0,
            CompareValue =  6
            },
            new DateTimeSelectItem
            {
                Name = "Last 4 Months",
            Value = "last 4 months",
            Column = 0,
            CompareValue = 4
            },
            new DateTimeSelectItem
            {
                Name = "Last 2 Months",
            Value = "last 2 months",
            Column = 0,
            CompareValue =2
            },
            new DateTimeSelectItem
            {
                Name = "Last Month",
            Value = "last month",
            Column = 0,
            CompareValue =1
            },
            new DateTimeSelectItem
            {
                Name = "Last 53 Weeks",
            Value = "last 53 weeks",
            Column = 0,
            CompareValue = 13.25
            },
            new DateTimeSelectItem()
            {
                Name = "Last 120 Days",
                Value = "last 120 days",
                Column = 1,
                CompareValue =2
            },
            new DateTimeSelectItem
            {
                Name = "Last 90 Days",
                Value = "last 90 days",
                Column = 1,
                CompareValue = 1.5
            },
            new DateTimeSelectItem
            {
                Name = "Last 30 Days",
                Value = "last 30 days",
                Column = 1,
                CompareValue = 1
            },
            new DateTimeSelectItem
            {
                Name = "Last 15 Days",
                Value = "last 15 days",
                Column = 1,
                CompareValue = 0.5
            },
            new DateTimeSelectItem
            {
                Name = "Last 7 Days",
                Value = "last 7 days",
                Column = 1,
                CompareValue = 0.25

            }
        };
        /// <summary>
        /// Preset intervals; the four with `IsPeriodType` are calendar periods, and for the three
        /// minute items `CompareValue` equals their minute length, which the meter-data filter
        /// compares against.
        /// </summary>
        private readonly static List<DateTimeSelectItem> DefaultIntervalItems = new()
        {
            new DateTimeSelectItem
            {
                Name = "Day",
                Value = "Day",
                Column = 0,
                IsPeriodType = true,
                CompareValue =3
            },
            new DateTimeSelectItem
            {
                Name = "Week",
                Value = "Week",
                Column = 0,
                IsPeriodType = true,
                CompareValue =4
            },
            new DateTimeSelectItem
            {
                Name = "Month",
                Value = "Month",
                Column = 0,
                IsPeriodType = true,
                CompareValue = 5
            },
            new DateTimeSelectItem
            { Name = "Hour",
                Value = "Hour",
                Column = 0,
                IsPeriodType = true,
                CompareValue =2

            },
            new DateTimeSelectItem
            {
                Name = "30 Mins",
                Value = "30 Minutes",
                Column = 1,
                CompareValue = 30

            },
            new DateTimeSelectItem
            {
                Name = "15 Mins",
                Value = "15 Minutes",
                Column = 1,
                CompareValue =15

            },
            new DateTimeSelectItem
            {
                Name = "5 Mins",
                Value = "5 Minutes",
                Column = 1,
                CompareValue = 5
            }
        };
        /// <summary>
        /// Start as the full preset lists; GetDateTimeSelectionResult replaces `_intervalItems`
        /// with a filtered list or an empty one.
        /// </summary>
        private List<DateTimeSelectItem> _dateRangeItems = DefaultDateRangeItems;
        private List<DateTimeSelectItem> _intervalItems = DefaultIntervalItems;

        /// <summary>
        /// Passed as the dialog's Ok data so the caller receives both the chosen range and
        /// interval.
        /// </summary>
        public class DateTimeSelectionResult
        {
            public DateRangeWithText DateRangeWithText { get; set; } = default!;
            public IntervalWithText IntervalWithText { get; set; } = default!;
        }

        internal class DateTimeSelectItem
        {
            public int? Column { get; set; }
            public bool IsPeriodType { get; set; }
            /// <summary>
            /// Threshold used by the meter-data interval filter; for the date-range presets it is
            /// not read in this class.
            /// </summary>
            public double? CompareValue { get; set; }
            public string Name { get; set; } = string.Empty;
            public string Value { get; set; } = string.Empty;
        }

        [Parameter] public bool IsChildAccount { get; set; } = default!;
        [Parameter] public string AccountPath { get; set; } = default!;
        [Parameter] public string AccountNumber { get; set; } = default!;

        [Parameter] public DateTimeSelectorType DateTimeSelectorType { get; set; } = default!;

        /// <summary>
        /// Both account levels require a non-child account with a non-blank path and differ only on
        /// whether the path begins with the account number; any other case falls into the site
        /// branch of the filter.
        /// </summary>
        private bool _isGrandParent => !IsChildAccount && !string.IsNullOrWhiteSpace(AccountPath) && AccountPath.StartsWith(AccountNumber);
        private bool _isParent => !IsChildAccount && !string.IsNullOrWhiteSpace(AccountPath) && !AccountPath.StartsWith(AccountNumber);
        /// <summary>
        /// Set when a custom range exceeds `MaxDays`, cleared when a valid range or a preset is
        /// chosen.
        /// </summary>
        private bool isRangeNotValid = false;

        /// <summary>
        /// Runs each time the parent supplies parameters, so it rebuilds the whole selection state.
        /// The range must be set first, because the option matching, interval filtering and auto
        /// interval all read `_range`. Explicit dates win over Duration, and Duration wins over the
        /// twelve-month default.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // Writes the incoming parameters to the console on every parameter set.
            Console.WriteLine($"FromDate: {FromDate}  ToDate:{ToDate}  Duration:{Duration} Interval:{Interval}  Period:{Period} ");
            if (FromDate.HasValue && ToDate.HasValue)
            {
                _range = new DateRangeWithText(FromDate.Value, ToDate.Value);
            }
            else if (!string.IsNullOrWhiteSpace(Duration))
            {
                _range = new DateRangeWithText(Duration);
            }
            else
            {
                _range = new DateRangeWithText("Last 12 Months");
            }

            // Selects the matching preset radio option, or falls back to "custom", and positions
            // the picker.
            SetTheDateRangeOptions();
            GetDateTimeSelectionResult(DateTimeSelectorType, _range.GetPreciseMonth());
            if (Period.HasValue)
            {
                // A Period given without an Interval count is treated as a count of 1.
                var intervalNumber = Interval.GetValueOrDefault(1);
                _interval = new IntervalWithText(Period.Value, intervalNumber);
            }
            else
            {
                // With no Period supplied, the interval is derived from the range length.
                var period = _range.GetAutoPeriod();
                _interval = new IntervalWithText(period.Period, period.Interval);
            }

            // Aligns `_interval` with a preset if its text matches one; otherwise it switches to
            // "auto".
            SetTheIntervalOptions();
        }

        /// <summary>
        /// Upper limit in days for a custom range; a span of 368.0 days is still accepted.
        /// </summary>
        int MaxDays = 368;
        DateRangeWithText _range = default!;
        IntervalWithText _interval = default!;

        /// <summary>
        /// Holds the preset `Value` or "custom"; `selectedInterval` holds an interval preset text
        /// or "auto".
        /// </summary>
        public string selectedDateRangeOption { get; set; }
        public string selectedInterval { get; set; }
        private string dateRangeText => _range.Text;

        private void Submit()
        {
            // When Interval has "Auto", Auto will be applied
            if (selectedInterval == "auto")
            {
                SetAutoInterval();
            }

            MudDialog.Close(DialogResult.Ok(new DateTimeSelectionResult
            {
                DateRangeWithText = _range,
                IntervalWithText = _interval,
            }));
        }

        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// `_dateRangeReadOnly` locks the picker while a preset is selected and unlocks it for
        /// "custom".
        /// </summary>
        MudDateRangePicker _picker = default!;
        DateRange _dateRange;
        bool _autoClose = false;
        bool _dateRangeReadOnly = true;
        /// <summary>
        /// Ignores half-picked ranges, where either end is null. A valid span replaces `_range`,
        /// re-filters the intervals and resets the interval to auto.
        /// </summary>
        void DateRangePickerChanged(DateRange dateRange)
        {
            try
            {
                _dateRange = dateRange;
                if (_dateRange.Start.HasValue && _dateRange.End.HasValue)
                {
                    var totalDays = (_dateRange.End.Value - _dateRange.Start.Value).TotalDays;
                    // For example, 1 Jan to 3 Jan gives 2 days and is accepted; a 369-day span
                    // sets the invalid flag and leaves `_range` unchanged.
                    if(totalDays <= MaxDays)
                    {
                        isRangeNotValid = false;
                        _range = new DateRangeWithText(_dateRange.Start.Value, _dateRange.End.Value);
                        GetDateTimeSelectionResult(DateTimeSelectorType, _range.GetPreciseMonth());
                        selectedInterval = "auto";
                    }
                    else
                    {
                        isRangeNotValid = true;
                        // This exception is caught just below, so it only writes its message to
                        // the console; the UI learns of the problem through `isRangeNotValid`.
                        throw new Exception("Date range should not exceed 370 days");
                    }
                }
            }
            catch(Exception ex)
            {  
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Handles a radio choice. "custom" unlocks the picker and pushes the current range through
        /// the picker handler so it is checked against `MaxDays`. A preset value looks up its index
        /// and takes the parsed range at that same index in `ComparisonValues`.
        /// </summary>
        void DateRangeRadioChanged(string newValue)
        {
            selectedDateRangeOption = newValue;

            if (newValue == "custom")
            {
                _dateRangeReadOnly = false;
                // Only the date parts are passed, so any time of day in the current range is
                // dropped.
                DateRangePickerChanged(new DateRange(_range.FromDate.Date, _range.ToDate.Date));
                GetDateTimeSelectionResult(DateTimeSelectorType, _range.GetPreciseMonth());
            }
            else
            {
                _dateRangeReadOnly = true;
                isRangeNotValid = false;
                var found = false;
                // Indexes in `DefaultDateRangeItems` and `ComparisonValues` line up because the
                // latter is projected from the former in order.
                for (var i = 0; i < DefaultDateRangeItems.Count; i++)
                {
                    if (DefaultDateRangeItems[i].Value == newValue)
                    {
                        _range = ComparisonValues[i];
                        _dateRange = new DateRange(_range.FromDate, _range.ToDate);
                        found = true;
                        GetDateTimeSelectionResult(DateTimeSelectorType, _range.GetPreciseMonth());
                        break;
                    }
                }

                if (!found)
                {
                    // An unmatched value leaves `_range` and `_dateRange` as they were and only
                    // logs the value.
                    Console.WriteLine("**** cannot map " + newValue + " ****");
                }
            }
            // Any range change drops a previously chosen interval back to auto.
            selectedInterval = "auto";
        }

        /// <summary>
        /// Derives the interval from the current `_range`, so it must run after any range change it
        /// should reflect.
        /// </summary>
        void SetAutoInterval()
        {
            (DateTimePeriods timePeriod, int number) = _range.GetAutoPeriod();
            _interval = new IntervalWithText(timePeriod, number);
        }

        /// <summary>
        /// "auto" derives the interval from the range. Any other value is matched
        /// case-insensitively against the `Text` of intervals parsed from each preset `Value`, and
        /// the first match is used.
        /// </summary>
        void IntervalPickerChanged(string newValue)
        {
            selectedInterval = newValue;

            if (newValue == "auto")
            {
                SetAutoInterval();
                return;
            }

            var found = false;
            foreach (var timeInterval in
                     DefaultIntervalItems.Select(x => new IntervalWithText(x.Value)).ToArray())
            {
                if (string.Equals(timeInterval.Text, newValue, StringComparison.CurrentCultureIgnoreCase))
                {
                    _interval = timeInterval;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Console.WriteLine("**** cannot map " + newValue + " ****");
            }
        }

        static DateRangeWithText[] _comparisonValues = default!;
        /// <summary>
        /// Parsed once on first use and shared by every instance of the dialog.
        /// </summary>
        static DateRangeWithText[] ComparisonValues =>
            _comparisonValues ??= DefaultDateRangeItems.Select(x => new DateRangeWithText(x.Value)).ToArray();

        void SetTheDateRangeOptions()
        {
            // Rebuilds the cache when its length no longer matches the presets, which keeps the
            // index pairing used by the radio handler.
            if (DefaultDateRangeItems.Count != ComparisonValues.Length)
            {
                _comparisonValues = DefaultDateRangeItems.Select(x => new DateRangeWithText(x.Value)).ToArray();
            }

            var found = false;
            for (var i = 0; i < ComparisonValues.Length; i++)
            {
                // A match selects that preset's radio value and locks the picker to the preset
                // dates.
                if (ComparisonValues[i] == _range)
                {
                    selectedDateRangeOption = DefaultDateRangeItems[i].Value;
                    _dateRange = new DateRange(_range.FromDate, _range.ToDate);
                    found = true;
                    _dateRangeReadOnly = true;
                    break;
                }
            }

            // No preset matched, so the current range is shown as a custom, editable range.
            if (!found)
            {
                // Set the default to custom
                selectedDateRangeOption = "custom";
                _dateRangeReadOnly = false;

                if (_range.IsValid())
                {
                    _dateRange = new DateRange(_range.FromDate, _range.ToDate);
                }
                else
                {
                    // An invalid range falls back to the span from one year ago through yesterday.
                    _dateRange = new DateRange(DateTime.Now.Date.AddYears(-1), DateTime.Now.Date.AddDays(-1).Date);
                }
            }
        }

        /// <summary>
        /// A match replaces `_interval` with the preset instance but leaves `selectedInterval`
        /// unchanged. A non-match, for example a period and count that produce no preset text,
        /// switches the selection to auto and derives the interval from the range.
        /// </summary>
        void SetTheIntervalOptions()
        {
            var timePeriods = DefaultIntervalItems.Select(x => new IntervalWithText(x.Value)).ToArray();
            var found = false;
            foreach (var timeInterval in timePeriods)
            {
                if (string.Equals(timeInterval.Text, _interval.Text, StringComparison.CurrentCultureIgnoreCase))
                {
                    _interval = timeInterval;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                return;
            }

            selectedInterval = "auto";
            SetAutoInterval();
        }
        /// <summary>
        /// Rebuilds the offered interval list from the range length in months (`compareValue`), the
        /// selector type and the account level. Zero, the default, offers every preset interval.
        /// Only MeterData is narrowed; its lists never contain the calendar-period items, so longer
        /// ranges allow only coarser minute intervals. Grand-parent and parent accounts get an
        /// empty list beyond two months.
        /// </summary>
        public void GetDateTimeSelectionResult(DateTimeSelectorType type, double compareValue = 0)
        {
            _dateRangeItems = DefaultDateRangeItems;
            if (compareValue == 0)
            {
                _intervalItems = DefaultIntervalItems;
            }
            else
            {
                switch (type)
                {
                    case DateTimeSelectorType.MeterData:
                        {
                            if (_isGrandParent)
                            {
                                // For example, a compareValue of 1.5 skips the first two tests and
                                // reaches the two-month test, leaving only "30 Minutes".
                                if (compareValue <= 0.25)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 5 && !n.IsPeriodType).ToList();
                                }
                                else if (compareValue <= 1)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 15 && !n.IsPeriodType).ToList();
                                }
                                else if (compareValue <= 2)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 30 && !n.IsPeriodType).ToList();
                                }
                                else //  >60 Days
                                {
                                    _intervalItems = new();
                                }
                            }
                            else if (_isParent)
                            {
                                // Same steps as the grand-parent case, except that 5-minute data
                                // stays available up to half a month instead of a quarter.
                                if (compareValue <= 0.5)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 5 && !n.IsPeriodType).ToList();
                                }
                                else if (compareValue <= 1)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 15 && !n.IsPeriodType).ToList();
                                }
                                else if (compareValue <= 2)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 30 && !n.IsPeriodType).ToList();
                                }
                                else //  >60 Days
                                {
                                    _intervalItems = new();
                                }
                            }
                            else //Site 
                            {
                                // Site level, which also covers child accounts and a blank path:
                                // 5-minute intervals up to four months, 15 and 30 minutes up to
                                // twelve, and only 30 minutes beyond that.
                                if (compareValue <= 4)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 5 && !n.IsPeriodType).ToList();
                                }
                                else if (compareValue <= 12)
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 15 && !n.IsPeriodType).ToList();
                                }
                                else
                                {
                                    _intervalItems = DefaultIntervalItems.Where(n => n.CompareValue >= 30 && !n.IsPeriodType).ToList();
                                }
                            }
                        }
                        break;
                    // Every other selector type keeps the full preset interval list.
                    default:
                        _intervalItems = DefaultIntervalItems;
                        break;
                }
            }
        }
    }
