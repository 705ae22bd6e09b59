using BraroLio.Common.Enums;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Service.Models
{
    /// <summary>
    /// Represents a date range with a readable text
    /// </summary>
    public class DateRangeWithText
    {
        /// <summary>
        /// DateTime.MinValue in either bound marks the range as unset, so IsValid fails until both
        /// dates are assigned.
        /// </summary>
        private DateTime _fromDate;
        private DateTime _toDate;
        /// <summary>
        /// True while Text returns the stored phrase; any date assignment clears it so the text is
        /// regenerated from the dates.
        /// </summary>
        private bool _textSet;
        private string _text = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateRangeWithText"/> class with default values.
        /// </summary>
        public DateRangeWithText()
        {
            // Parsing this phrase sets both dates from today, e.g. in May 2024 the range is 1 Jun
            // 2023 to 31 May 2024.
            Text = "Last 12 months";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateRangeWithText"/> class with the specified start and end dates.
        /// </summary>
        /// <param name="from">The start date for the range.</param>
        /// <param name="to">The end date for the range.</param>
        public DateRangeWithText(DateTime from, DateTime to)
        {
            FromDate = from;
            ToDate = to;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateRangeWithText"/> class with the specified text representation of the date range.
        /// </summary>
        /// <param name="inputText">The text representation of the date range.</param>
        public DateRangeWithText(string inputText)
        {
            Text = inputText;
        }

        /// <summary>
        /// Gets or sets the starting date.
        /// </summary>
        public DateTime FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;

                // Changing date changes the Text.
                _textSet = false;
            }
        }

        /// <summary>
        /// gets the date range.
        /// </summary>
        public DateRange Range
        {
            get => new DateRange(_fromDate, _toDate);
            // Writes the fields directly, so unlike FromDate and ToDate this setter leaves
            // _textSet unchanged and a previously set phrase keeps being returned.
            set => (_fromDate, _toDate) = value;
        }

        /// <summary>
        /// Gets or sets the ending date.
        /// </summary>
        public DateTime ToDate
        {
            get => _toDate;
            set
            {
                _toDate = value;

                // Changing date changes the Text.
                _textSet = false;
            }
        }

        /// <summary>
        /// Gets or sets the readable text date range.
        /// </summary>
        public string Text
        {
            // Derived text prefers the largest unit that fits: whole years, then whole months,
            // then Sunday-to-Saturday weeks, then days.
            get
            {
                // Both not valid.
                if (!IsValid())
                {
                    return "Invalid Date Range";
                }

                // If set.
                if (_textSet)
                {
                    return _text;
                }

                // Same year.
                if (_fromDate.Month == 1 && _fromDate.Day == 1 && _toDate.Month == 12 && _toDate.Day == 31)
                {
                    return GetYearDiff();
                }

                // Same month
                if (_fromDate.Day == 1)
                {
                    // ToDate is a month end when the next day is the 1st, e.g. 30 Apr or 29 Feb.
                    if (_toDate.AddDays(1).Day == 1)
                    {
                        return GetMonthDiff();
                    }
                }

                // Same week
                if (_fromDate.DayOfWeek == DayOfWeek.Sunday && _toDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    return GetWeekDiff();
                }

                return GetDayDiff();
            }

            set
            {
                // The raw phrase is kept as the text even when it is only a synonym form, so Text
                // echoes the caller's wording.
                _textSet = true;
                _text = value;

                if (String.IsNullOrWhiteSpace(value))
                {
                    // Something went wrong.
                    _textSet = false;
                    throw new ArgumentException("Text cannot be null or empty");
                }

                // Lowercased and split on spaces, so "Last  3 Months" and "last 3 months" give the
                // same tokens.
                var tokens = value.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                if (tokens.Length == 0)
                {
                    throw new ArgumentException($"Invalid no words");
                }

                // Plurals and abbreviations are folded to singular forms so one pattern covers "3
                // months", "3 mths" and "3 month"; "to" becomes "-" for "date to date".
                var synonyms = new Dictionary<string, string>()
                {
                    { "current", "this" },
                    { "years", "year" },
                    { "yrs", "year" },
                    { "yr", "year" },
                    { "quarters", "quarter" },
                    { "qtrs", "quarter" },
                    { "qtr", "quarter" },
                    { "months", "month" },
                    { "mths", "month" },
                    { "mth", "month" },
                    { "weeks", "week" },
                    { "wks", "week" },
                    { "wk", "week" },
                    { "days", "day" },
                    { "to", "-" },
                    { "previous", "last" },
                    { "prev", "last" },
                    { "preceding", "last" },
                    { "following", "next" },
                };

                for (int i = 0; i < tokens.Length; i++)
                {
                    if (synonyms.ContainsKey(tokens[i]))
                    {
                        tokens[i] = synonyms[tokens[i]];
                    }
                }

                // This Period
                if (Matches(tokens, "this period", ref _fromDate, ref _toDate))
                {
                    return;
                }

                // Last Period
                if (Matches(tokens, "last period", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "last 9 period", ref _fromDate, ref _toDate))
                {
                    return;
                }

                // Next Period
                if (Matches(tokens, "next period", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "next 9 period", ref _fromDate, ref _toDate))
                {
                    return;
                }

                // Period +- 9
                if (Matches(tokens, "period 9 - 9", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "period 9 9", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "yesterday", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "tomorrow", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "today", ref _fromDate, ref _toDate))
                {
                    return;
                }

                // Dates are parsed with DateTime.TryParse under the current culture, so day/month
                // order depends on it.
                if (Matches(tokens, "date - date", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "date date", ref _fromDate, ref _toDate))
                {
                    return;
                }

                if (Matches(tokens, "date", ref _fromDate, ref _toDate))
                {
                    return;
                }

                // Nothing was valid.
                throw new ArgumentException($"Invalid date range string.  ");
            }
        }

        /// <summary>
        /// <inheritdoc /> 
        /// </summary>
        /// <param name="obj"><inheritdoc /></param>
        /// <returns>whether the two are the same.</returns>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            var target = obj as DateRangeWithText;
            // Equality uses only the two dates; the text is ignored, so ranges built from
            // different phrases with the same dates are equal.
            return target is not null && target.FromDate == this.FromDate && target.ToDate == this.ToDate;
        }

        /// <summary>
        /// <inheritdoc /> 
        /// </summary>
        /// <returns><inheritdoc /></returns>
        public override int GetHashCode()
        {
            return this.FromDate.GetHashCode() ^ this.ToDate.GetHashCode();
        }

        public static bool operator ==(DateRangeWithText left, DateRangeWithText right)
        {
            if (left is null)
            {
                return right is null;
            }

            // Casting to object selects the overridden Equals, which returns false for a null
            // right side.
            return left.Equals((object)right);
        }

        public static bool operator !=(DateRangeWithText left, DateRangeWithText right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Gets whether current interval is an exact year.
        /// </summary>
        /// <returns>whether it is.</returns>
        public bool IsExactYear()
        {
            return IsValid() && _fromDate.Month == 1 && _fromDate.Day == 1 && _toDate.Month == 12 && _toDate.Day == 31;
        }

        /// <summary>
        /// Gets whether current interval is an exact month.
        /// </summary>
        /// <returns>whether it is.</returns>
        public bool IsExactMonth()
        {
            // Checks only that the range starts on a 1st and ends on a month end, so it may span
            // many months.
            return IsValid() && _fromDate.Day == 1 && _toDate.AddDays(1).Day == 1;
        }

        /// <summary>
        /// Gets whether current interval is an exact week (Start from Sunday and lasts 7 days).
        /// </summary>
        /// <returns>whether it is.</returns>
        public bool IsExactWeek()
        {
            return IsValid() && _fromDate.DayOfWeek == DayOfWeek.Sunday && _toDate.DayOfWeek == DayOfWeek.Saturday;
        }

        /// <summary>
        /// Gets whether current interval is an exact quarter.
        /// </summary>
        /// <returns>whether it is.</returns>
        public bool IsExactQtr()
        {
            // Should be a month range.
            if (!IsExactMonth() || !IsValid())
            {
                return false;
            }

            // Quarters start in months 1, 4, 7 and 10.
            if ((_fromDate.Month - 1) % 3 != 0 || (_toDate.Month - 1) % 3 != 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Evaluates if the source tokens matches form 1 -> 2 with the date range, if so, set fromDate and 2.
        /// </summary>
        /// <param name="source">The input range.</param>
        /// <param name="pattern">The range with magic variables to match against.</param>
        /// <param name="fromDate">The from date to update.</param>
        /// <param name="toDate">The to date to udpate.</param>
        /// <returns>whether parameters matches.</returns>
        private bool Matches(string[] source, string pattern, ref DateTime fromDate, ref DateTime toDate)
        {
            var sources = pattern.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            // Different length.
            if (source.Length != sources.Length)
            {
                return false;
            }

            // The first "9" fills intervalFrom and a second fills intervalTo; with one number both
            // ends stay at their default of 1 except the first, e.g. "last 3 month" gives from -3
            // to -1.
            var hasInterval = true;
            var intervalFrom = 1;
            var intervalTo = 1;

            // The first "date" fills fromDateTime and any later one toDateTime.
            var hasDate = true;
            var fromDateTime = DateTime.MinValue;
            var toDateTime = DateTime.MinValue;

            DateTimePeriods period = DateTimePeriods.none;
            var hasPeriod = false;
            var isThis = false;
            var isLast = false;
            var isYesterday = false;
            var isTomorrow = false;
            var isToday = false;

            for (int i = 0; i < sources.Length; i++)
            {
                var token = sources[i];

                // Timeperiod.
                if (token == "period")
                {
                    switch (source[i])
                    {
                        case "year":
                            period = DateTimePeriods.year;
                            break;
                        case "qtr":
                        case "quarter":
                            period = DateTimePeriods.quarter;
                            break;
                        case "month":
                            period = DateTimePeriods.month;
                            break;
                        case "week":
                            period = DateTimePeriods.week;
                            break;
                        case "day":
                            period = DateTimePeriods.day;
                            break;
                        default:
                            return false;
                    }

                    continue;
                }

                // Date
                if (token == "date")
                {
                    if (DateTime.TryParse(source[i], out var date))
                    {
                        if (hasDate)
                        {
                            fromDateTime = date;
                            hasDate = false;
                        }
                        else
                        {
                            toDateTime = date;

                        }

                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Interval.
                if (token == "9")
                {
                    if (int.TryParse(source[i], out var interval))
                    {
                        if (hasInterval)
                        {
                            intervalFrom = interval;
                            hasInterval = false;
                        }
                        else
                        {
                            intervalTo = interval;
                        }

                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Every token that is not a placeholder must equal the pattern word exactly.
                if (source[i] != sources[i])
                {
                    return false;
                }

                switch (source[i])
                {
                    case "this":
                        isThis = true;
                        break;
                    case "last":
                        isLast = true;
                        break;
                    case "yesterday":
                        isYesterday = true;
                        break;
                    case "tomorrow":
                        isTomorrow = true;
                        break;
                    case "today":
                        isToday = true;
                        break;
                }
            }

            // Yesterday.
            if (isYesterday)
            {
                fromDate = DateTime.Today.AddDays(-1);
                _toDate = fromDate;
                return true;
            }

            // Tomorrow.
            if (isTomorrow)
            {
                fromDate = DateTime.Today.AddDays(+1);
                _toDate = fromDate;
                return true;
            }

            // Today.
            if (isToday)
            {
                fromDate = DateTime.Today;
                _toDate = fromDate;
                return true;
            }

            // Date
            if (fromDateTime != DateTime.MinValue)
            {
                fromDate = fromDateTime.Date;
                _toDate = (toDateTime == DateTime.MinValue) ? fromDateTime.Date : toDateTime.Date;

                if (_toDate < fromDate)
                {
                    var temp = fromDate;
                    fromDate = _toDate;
                    _toDate = temp;
                }

                return true;
            }

            // "this" forces both offsets to 0, so any number in the phrase is ignored.
            if (isThis)
            {
                intervalFrom = 0;
                intervalTo = 0;
            }
            else if (isLast)
            {
                // "last" negates both offsets, e.g. "last 3 month" becomes -3 and -1, then the
                // swap below keeps from before to.
                intervalFrom = -1 * intervalFrom;
                intervalTo = -1 * intervalTo;
            }

            if (intervalFrom > intervalTo)
            {
                (intervalFrom, intervalTo) = (intervalTo, intervalFrom);
            }

            var startDate = DateTime.Today;

            switch (period)
            {
                case DateTimePeriods.year:
                    // Year offsets are applied to 1 Jan of the current year; the end is the day
                    // before the period after intervalTo, e.g. offsets -1,-1 give 1 Jan to 31 Dec
                    // of last year.
                    startDate = new DateTime(DateTime.Today.Year, 1, 1);
                    fromDate = startDate.AddYears(intervalFrom);
                    toDate = startDate.AddYears(intervalTo + 1).AddDays(-1);
                    return true;

                case DateTimePeriods.quarter:
                    // Start of the current quarter: month 5 gives ((5-1)/3)*3+1 = 4, so April.
                    startDate = new DateTime(DateTime.Today.Year, ((DateTime.Today.Month - 1) / 3) * 3 + 1, 1);
                    fromDate = startDate.AddMonths(intervalFrom * 3);
                    _toDate = startDate.AddMonths((intervalTo + 1) * 3).AddDays(-1);
                    return true;

                case DateTimePeriods.month:
                    startDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    fromDate = startDate.AddMonths(intervalFrom);
                    _toDate = startDate.AddMonths(intervalTo + 1).AddDays(-1);
                    return true;

                case DateTimePeriods.week:
                    // Moves back to the most recent Sunday, since DayOfWeek counts Sunday as 0; a
                    // week runs Sunday to Saturday.
                    startDate = DateTime.Today.AddDays((DateTime.Today.DayOfWeek == DayOfWeek.Sunday) ? 0 : (-1 * (int)DateTime.Today.DayOfWeek));
                    fromDate = startDate.AddDays(intervalFrom * 7);
                    toDate = startDate.AddDays(intervalTo * 7 + 6);
                    return true;

                case DateTimePeriods.day:
                    startDate = DateTime.Today;
                    fromDate = startDate.AddDays(intervalFrom);
                    _toDate = startDate.AddDays(intervalTo);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the number of days in the range.
        /// </summary>
        /// <returns>The number of days in the range.</returns>
        public int Days()
        {
            // Inclusive count, so a single-day range gives 1.
            return (int)(_toDate - _fromDate).TotalDays + 1;
        }

        /// <summary>
        /// Gets the number of whole weeks in the range.
        /// </summary>
        /// <returns>The number of weeks in the range.</returns>
        public int Weeks()
        {
            // Whole weeks only, rounding down: 13 days gives 1.
            return Days() / 7;
        }

        /// <summary>
        /// Gets the number of months in the range.
        /// </summary>
        /// <returns>The number of months in the range.</returns>
        public int Months()
        {
            // Counts calendar months touched inclusively, e.g. 15 Jan to 2 Mar gives 3 regardless
            // of days.
            return ((_toDate.Year - _fromDate.Year) * 12) + (_toDate.Month - _fromDate.Month) + 1;
        }

        /// <summary>
        /// Gets the number of months, fractly by day.
        /// </summary>
        /// <returns>The number of months in the range.</returns>
        public double GetPreciseMonth()
        {
            // Precies months.
            var months = Months();
            // Inclusive day count; ranges up to 30 days return a fraction of a 30-day month, e.g.
            // 15 days gives 0.5.
            var days = _toDate.AddDays(1).Subtract(_fromDate).TotalDays;

            if (days > 30)
            {
                return months;
            }

            return days / 30;
        }

        /// <summary>
        /// Gets an autoperiod.
        /// </summary>
        /// <returns>The date period, and the interval in that period.</returns>
        public (DateTimePeriods Period, int Interval) GetAutoPeriod()
        {
            // Less than 3 days.
            if (Days() <= 3)
            {
                return (DateTimePeriods.minute, 5);
            }

            // Up to 2 weeks.
            if (Days() <= 14)
            {
                return (DateTimePeriods.minute, 30);
            }

            // 1 month
            if (Days() <= 31)
            {
                return (DateTimePeriods.day, 1);
            }

            // Whole weeks, between 5 and 99 weeks.
            if (IsExactWeek() && Weeks() < 100 && Weeks() > 4)
            {
                return (DateTimePeriods.week, 1);
            }

            // Whole months, between 4 and 99 months.
            if (IsExactMonth() && Months() < 100 && Months() > 3)
            {
                return (DateTimePeriods.month, 1);
            }

            // Whole quarters, at least 1 year and less than 100 years.
            if (IsExactQtr() && Months() < (4 * 100) && Months() >= 12)
            {
                return (DateTimePeriods.quarter, 1);
            }

            // 10 years and above.
            if (Days() >= 10 * 365)
            {
                return (DateTimePeriods.year, 1);
            }

            // 4 years
            if (Days() >= 4 * 365)
            {
                return (DateTimePeriods.quarter, 1);
            }

            // 1 year
            if (Days() >= 1 * 365)
            {
                return (DateTimePeriods.month, 1);
            }

            // Less than a year.
            return (DateTimePeriods.day, 1);
        }

        /// <summary>
        /// Gets the text for a year range.
        /// </summary>
        /// <returns>The text.</returns>
        private string GetYearDiff()
        {
            var todayYear = DateTime.Today.Year;

            var year1 = _fromDate.Year - todayYear;
            var year2 = _toDate.Year - todayYear;

            _text = $"Year {year1} - {year2}";

            if (year1 == 0 && year2 == 0)
            {
                _text = $"This Year";
            }
            else if (year1 == -1 && year2 == -1)
            {
                _text = $"Last Year";
            }
            else if (year1 == 1 && year2 == 1)
            {
                _text = $"Next Year";
            }

            return _text;
        }

        /// <summary>
        /// Gets the text for a month range.
        /// </summary>
        /// <returns>The text.</returns>
        private string GetMonthDiff()
        {
            // Months are counted as year*12 + zero-based month so differences cross year
            // boundaries, e.g. Jan 2025 minus Dec 2024 is 1.
            var todayYear = DateTime.Today.Month - 1 + DateTime.Today.Year * 12;

            var month1 = _fromDate.Month - 1 + _fromDate.Year * 12 - todayYear;
            var month2 = _toDate.Month - 1 + _toDate.Year * 12 - todayYear;

            _text = $"Month {month1} - {month2}";

            if (month1 == 0 && month2 == 0)
            {
                _text = $"This Month";
            }
            else if (month1 == -1 && month2 == -1)
            {
                _text = $"Last Month";
            }
            else if (month2 == -1)
            {
                var diff = month2 - month1 + 1;
                _text = $"Last {diff} Months";
            }
            else if (month1 == 1 && month2 == 1)
            {
                _text = $"Next Month";
            }
            else if (month1 == 1)
            {
                var diff = month2 - month1 + 1;
                _text = $"Next {diff} Months";
            }

            return _text;
        }

        /// <summary>
        /// Gets the text for same week.
        /// </summary>
        /// <returns>The text.</returns>
        private string GetWeekDiff()
        {
            // A Sunday.
            var baseDate = new DateTime(2024, 5, 5, 0, 0, 0, DateTimeKind.Local);

            // Week numbers are floored so dates before the anchor also follow the Sunday boundary.
            var targetWeek = (int)Math.Floor((DateTime.Today - baseDate).TotalDays / 7);

            var fromDateWeek = (int)Math.Floor((_fromDate - baseDate).TotalDays / 7);
            var toDateWeek = (int)Math.Floor((_toDate - baseDate).TotalDays / 7);

            var fromWeekDiff = (fromDateWeek - targetWeek);
            var toWeekDiff = (toDateWeek - targetWeek);
            var diff = toWeekDiff - fromWeekDiff + 1;

            _text = $"Week {fromWeekDiff} - {toWeekDiff}";

            if (fromWeekDiff == 0 && toWeekDiff == 0)
            {
                _text = $"This Week";
            }
            else if (fromWeekDiff == -1 && toWeekDiff == -1)
            {
                _text = $"Last Week";
            }
            else if (fromWeekDiff == 1 && toWeekDiff == 1)
            {
                _text = $"Next Week";
            }
            else if (fromWeekDiff == 1)
            {
                _text = $"Next {diff} Weeks";
            }
            else if (toWeekDiff == -1)
            {
                _text = $"Last {diff} Weeks";
            }

            return _text;
        }

        /// <summary>
        /// Gets the text for a day range.
        /// </summary>
        /// <returns>The text.</returns>
        private string GetDayDiff()
        {
            // Reference date.
            var baseDate = new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Local);

            var targetDay1 = (int)(DateTime.Today - baseDate).TotalDays;

            var fromDay = (int)(_fromDate - baseDate).TotalDays;
            var toDay = (int)(_toDate - baseDate).TotalDays;

            var fromDayDiff = (fromDay - targetDay1);
            var toDayDiff = (toDay - targetDay1);
            var diff = toDayDiff - fromDayDiff + 1;

            _text = $"Day {fromDayDiff} - {toDayDiff}";

            if (fromDayDiff == 0 && toDayDiff == 0)
            {
                _text = $"Today";
            }
            else if (fromDayDiff == -1 && toDayDiff == -1)
            {
                _text = $"Yesterday";
            }
            else if (fromDayDiff == 1 && toDayDiff == 1)
            {
                _text = $"Tomorrow";
            }
            else if (fromDayDiff == 1)
            {
                _text = $"Next {diff} Days";
            }
            else if (toDayDiff == -1)
            {
                _text = $"Last {diff} Days";
            }

            return _text;
        }

        /// <summary>
        /// Gets whether the current date range is valid.
        /// </summary>
        /// <returns>whether it is valid.</returns>
        public bool IsValid()
        {
            // One of it is not set.
            if (_fromDate == DateTime.MinValue || _toDate == DateTime.MinValue)
            {
                return false;
            }

            // Incorrect datetime ranges.
            if (_fromDate > _toDate)
            {
                return false;
            }

            return true;
        }
    }
}
