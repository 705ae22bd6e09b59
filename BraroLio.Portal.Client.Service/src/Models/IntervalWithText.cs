/*
 * Holds a sampling interval as a period unit plus a count, and converts it to and from short
 * readable text such as "day" or "30 minutes". The Text setter splits the input on spaces, reads
 * an optional leading count, and resolves the unit through GetPeriodFromStr. The Text getter
 * rebuilds the text from the two fields once IsValid accepts them. Equality and hashing use only
 * Period and Interval, so values parsed from different spellings such as "5 mins" and "5 minute"
 * compare equal.
 */
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Client.Service.Models
{
    /// <summary>
    /// Represents a interval with a readable text
    /// </summary>
    public struct IntervalWithText
    {
        /// <summary>
        /// The defaults are an unset period with a count of one, which IsValid rejects until a
        /// period is assigned.
        /// </summary>
        private DateTimePeriods _period = DateTimePeriods.none;
        private int _interval = 1;

        /// <summary>
        /// The field initializers still run here, so a value made with new starts as none with
        /// interval 1 rather than zero.
        /// </summary>
        public IntervalWithText() { }

        public IntervalWithText(DateTimePeriods period, int interval)
        {
            _period = period;
            _interval = interval;
        }

        /// <summary>
        /// Parsing goes through the Text setter, so malformed text makes the constructor throw
        /// ArgumentException.
        /// </summary>
        public IntervalWithText(string text)
        {
            Text = text;
        }

        public int Interval
        {
            get => _interval;
            set => _interval = value;
        }

        public DateTimePeriods Period
        {
            get => _period;
            set => _period = value;
        }

        public string Text
        {
            get
            {
                if (!IsValid())
                {
                    return "Invalid Interval";
                }

                // A count of one prints only the enum name. Larger counts append an s, so (minute,
                // 30) reads "30 minutes", and the setter parses that back to the same pair.
                if (_interval == 1)
                {
                    return _period.ToString();
                }

                return $"{_interval} {_period}s";
            }

            set
            {
                if (String.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("Text cannot be null or empty");
                }

                var tokens = value.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                // One token is a bare unit and resets the count to 1, e.g. "week". Two tokens are
                // a count then a unit, e.g. "15 min". Any other number of tokens throws.
                if (tokens.Length == 1)
                {
                    // Minute, day, week, month, year
                    var timePeriod = GetPeriodFromStr(tokens[0]);

                    if (timePeriod == DateTimePeriods.none)
                    {
                        throw new ArgumentException("Invalid period");
                    }

                    _period = timePeriod;
                    _interval = 1;
                }
                else if (tokens.Length == 2)
                {
                    // A non-numeric first token, as in "every day", is rejected even when the
                    // second token is a valid unit.
                    if (int.TryParse(tokens[0], out var interval))
                    {
                        // Minute, day, week, month, year
                        var timePeriod = GetPeriodFromStr(tokens[1]);

                        if (timePeriod == DateTimePeriods.none)
                        {
                            throw new ArgumentException("Invalid period");
                        }

                        _period = timePeriod;
                        _interval = interval;
                    }
                    else
                    {
                        throw new ArgumentException("Invalid period");
                    }
                }
                else
                {
                    throw new ArgumentException("Invalid interval string");
                }
            }
        }

        /// <summary>
        /// Gets whether the current interval is valid.
        /// </summary>
        /// <returns>whether it is valid.</returns>
        public bool IsValid()
        {
            if (_period <= DateTimePeriods.none)
            {
                return false;
            }

            // Minute intervals must stay below one day (1440) and be multiples of five, so 30
            // passes while 7 and 1440 fail. Hour intervals must stay below 24.
            if (_period == DateTimePeriods.minute && _interval >= (60 * 24))
            {
                return false;
            }

            if (_period == DateTimePeriods.minute && _interval % 5 != 0)
            {
                // Minutes must be a multiple of 5.
                return false;
            }

            if (_period == DateTimePeriods.hour && _interval >= 24)
            {
                return false;
            }

            if (_period == DateTimePeriods.none)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// <inheritdoc /> 
        /// </summary>
        /// <param name="obj"><inheritdoc /></param>
        /// <returns>whether the two are the same</returns>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Null and boxed values of any other type are unequal. For matching types the period
            // is compared first, then the count.
            if (obj is IntervalWithText target)
            {
                if (target.Period == this.Period)
                {
                    return target.Interval == this.Interval;
                }
            }

            return false;
        }

        /// <summary>
        /// <inheritdoc /> 
        /// </summary>
        /// <returns><inheritdoc /></returns>
        public override int GetHashCode()
        {
            return this.Period.GetHashCode() ^ this.Interval.GetHashCode();
        }

        /// <summary>
        /// Both operators go through Equals, which boxes the right operand.
        /// </summary>
        public static bool operator ==(IntervalWithText left, IntervalWithText right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(IntervalWithText left, IntervalWithText right)
        {
            return !(left == right);
        }

        private DateTimePeriods GetPeriodFromStr(string s)
        {
            s = s.Trim().ToLowerInvariant();

            // Dropping one trailing s lets plurals match, so "days" becomes "day" and "hrs"
            // becomes "hr". It also turns "ms" into "m", which maps to minute.
            if (s.EndsWith('s'))
            {
                s = s.Substring(0, s.Length - 1);
            }

            // A name matching an enum member, in any letter case, returns here before the alias
            // table is consulted.
            if (Enum.TryParse<DateTimePeriods>(s, true, out var period))
            {
                return period;
            }

            switch (s)
            {
                case "year":
                case "yr":
                case "y":
                    return DateTimePeriods.year;

                // "mm" maps to month while a lone "m" maps to minute.
                case "mm":
                case "month":
                case "mth":
                    return DateTimePeriods.month;

                case "week":
                case "wk":
                case "w":
                    return DateTimePeriods.week;

                case "day":
                case "d":
                    return DateTimePeriods.day;

                case "hour":
                case "hr":
                case "h":
                    return DateTimePeriods.hour;

                case "min":
                case "minute":
                case "m":
                    return DateTimePeriods.minute;
            }

            // Unknown units fall through to none, which both branches of the Text setter turn into
            // an "Invalid period" exception.
            return DateTimePeriods.none;
        }
    }
}
