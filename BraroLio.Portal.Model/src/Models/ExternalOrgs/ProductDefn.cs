/*
 * Prices meter reads by time-of-use band. For interval data, each value gets the band of the first
 * TouMap matching its date span, month, weekday and time window, treating holidays as Sunday. For
 * a cumulative read, the band comes from the first ConsumptionTouMapper entry matching meter,
 * register and channel. When no rate of that band covers the date, both overloads fall back to the
 * rates that do, so array order decides which entry wins.
 */
using System;
using System.Linq;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class ProductDefn
{ 
    public string Name { get; set; } = string.Empty;
    public DateTime[] Holidays { get; set; } = [];
    public RatePerComponent[] Rates { get; set; } = [];
    public ConsumptionTouMeterMapper[] ConsumptionTouMapper { get; set; } = [];
    public TouMap[] TouMapper { get; set; } = [];
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Rate of one band over an inclusive Fromdate–Todate span; spans of different bands may
    /// overlap on a date.
    /// </summary>
    public record RatePerComponent(Tou Tou, DateTime Fromdate, DateTime Todate, decimal Rate);
    public record ConsumptionTouMeterMapper(string Meter, string Register, string Channel, Tou Tou);

    /// <summary>
    /// Returns one (band, rate) pair per entry of Values, in order. Value i starts at IntervalStart
    /// plus i times IntervalMinutes, so 30-minute data from midnight gives 00:00, 00:30 and so on.
    /// </summary>
    public (Tou,decimal)[] GetRates(IntervalMeterDataRead intervalMeter)
    {
        var interval = intervalMeter.IntervalMinutes;
        var rates = new (Tou, decimal)[intervalMeter.Values.Length];

        for (var i = 0; i < intervalMeter.Values.Length; ++i)
        {
            var dt = intervalMeter.IntervalStart.AddMinutes(i * interval);
            var dtDate = dt.Date;

            // Holidays match by date only and count as Sunday for DayType, while Month still comes
            // from the real date.
            var isHoliday = Array.IndexOf(Holidays, dtDate) != -1;
            var dow = isHoliday ? DayOfWeek.Sunday : dt.DayOfWeek;
            var month = dt.Month;

            // Start and End are inclusive and compared with the full timestamp; an empty Months or
            // DayType array matches any value.
            var touMap = TouMapper.FirstOrDefault(i =>
                i.Start <= dt && i.End >= dt && (i.Months.Length == 0 || Array.IndexOf(i.Months, month) != -1) &&
                (i.DayType.Length == 0 || Array.IndexOf(i.DayType, dow) != -1) &&
                TimeMaps(dt, i));


            // Intervals that no map covers are priced as OffPeak.
            var tou = touMap?.Tou ?? Tou.OffPeak;

            var rate = Rates.FirstOrDefault(rate => rate.Tou == tou && rate.Fromdate <= dtDate && rate.Todate >= dtDate);

            if (rate != null)
            {
                rates[i] = new(tou, rate.Rate);
                dt = dt.AddMinutes(interval);
                continue;
            }

            // A date may not align with the remaining date range of a rate
            // so we need to find the set of rates that cover the date and
            // choose the greatest, which should be the BAU rate.
            var rateSets = Rates.Where(rate => rate.Fromdate <= dtDate && rate.Todate >= dtDate).ToList();

            // With no rate for the date the band is kept at price 0; a single covering rate is
            // used with its own band, even if that differs.
            if (rateSets.Count == 0)
            {
                rates[i] = new(tou, 0);
                dt = dt.AddMinutes(interval);
                continue;
            }
            if (rateSets.Count == 1)
            {
                rate = rateSets.First();
                rates[i] = new(rate.Tou, rate.Rate);
                dt = dt.AddMinutes(interval);
                continue;
            }

            // e.g. 5c peak and 29c
            rate = rateSets.OrderByDescending(rate => rate.Rate).First();
            rates[i] = new(rate.Tou, rate.Rate);
            dt = dt.AddMinutes(interval);

        }

        return rates;
    }

    /// <summary>
    /// Shifts dt by TxOffsetMinutes before taking the time of day, so offset 60 turns 23:30 into
    /// 00:30. Equal bounds match all day, and From below To gives [From, To). Otherwise the window
    /// wraps midnight, so 22:00–07:00 matches 23:00 but not 07:00.
    /// </summary>
    private static bool TimeMaps(DateTime dt, TouMap tou)
    {
        var dtTime = new TimeOnly(
            dt.AddMinutes(tou.TxOffsetMinutes).Hour, 
            dt.AddMinutes(tou.TxOffsetMinutes).Minute, 
            dt.AddMinutes(tou.TxOffsetMinutes).Second);

        if (tou.FromTime == tou.ToTime) return true;
        return tou.FromTime < tou.ToTime
            ? dtTime >= tou.FromTime && dtTime < tou.ToTime
            : dtTime >= tou.FromTime || dtTime < tou.ToTime;
    }

    public class TouMap
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int[] Months { get; set; } = [];
        public DayOfWeek[] DayType { get; set; } = [];
        public TimeOnly FromTime { get; set; } = new TimeOnly(0, 0, 0);
        public TimeOnly ToTime { get; set; } = new TimeOnly(23, 59, 59);
        public int TxOffsetMinutes { get; set; } = 0;
        public Tou Tou { get; set; } = Tou.Peak;
    }

    /// <summary>
    /// Prices one cumulative read on the date part of dt; an unmapped read defaults to Peak, unlike
    /// interval reads.
    /// </summary>
    public (Tou, decimal) GetRates(CumulativeMeterDataRead cumulativeRead, DateTime dt)
    {
        var dtDate = dt.Date;
        // Matching ignores case and a blank field is a wildcard; the first entry in array order
        // wins.
        var touMap = ConsumptionTouMapper.FirstOrDefault(x => 
            (x.Meter.Equals(cumulativeRead.MeterSerial, StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(x.Meter)) && 
            (x.Register.Equals(cumulativeRead.MeterRegister, StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(x.Register)) && 
            (x.Channel.Equals(cumulativeRead.Channel, StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(x.Channel)));

        var tou = touMap?.Tou ?? Tou.Peak;

        var rate = Rates.FirstOrDefault(rate => rate.Tou == tou && rate.Fromdate <= dtDate && rate.Todate >= dtDate);

        if (rate != null) return new(tou, rate.Rate);

        // A date may not align with the remaining date range of a rate
        // so we need to find the set of rates that cover the date and
        // choose the greatest, which should be the BAU rate.
        var rateSets = Rates.Where(rate => rate.Fromdate <= dtDate && rate.Todate >= dtDate).ToList();

        if (rateSets.Count == 0) return new(tou, 0);        
        if (rateSets.Count == 1)
        {
            rate = rateSets.First();
            return new(rate.Tou, rate.Rate);
        }

        // e.g. 5c peak and 29c
        if (tou == Tou.OffPeak)
        {
            rate = rateSets.Where(x => x.Rate > 0).OrderBy(x => x.Rate).FirstOrDefault();
        }
        else
        {
            rate = rateSets.Where(x => x.Rate > 0).OrderByDescending(x => x.Rate).FirstOrDefault();
        }
        if (rate != null) return new(rate.Tou, rate.Rate);

        // Only when none is positive does the highest win, so 0 and -2 give 0.
        rate = rateSets.OrderByDescending(rate => rate.Rate).First();
        return new(rate.Tou, rate.Rate);

    }

}
