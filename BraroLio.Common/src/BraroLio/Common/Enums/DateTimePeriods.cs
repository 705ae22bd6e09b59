namespace BraroLio.Common.Enums
{
    /// <summary>
    /// Periods from small to large; the lower-case and short spellings are aliases of the same period.
    /// </summary>
    public enum DateTimePeriods
    {
        None = 0,
        Minute = 1,
        Hour = 2,
        Day = 3,
        Week = 4,
        Month = 5,
        Quarter = 6,
        Year = 7,
        Yearly = 8,
        Auto = 9,

        none = None,
        Minutes = Minute, minutes = Minute, minute = Minute, Min = Minute,
        Hours = Hour, hours = Hour, hour = Hour,
        Days = Day, day = Day,
        Weeks = Week, week = Week, Wk = Week,
        Months = Month, month = Month,
        quarter = Quarter, Qtr = Quarter, Quarters = Quarter,
        Years = Year, year = Year,
    }
}
