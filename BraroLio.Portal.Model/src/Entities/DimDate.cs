/*
 * Date dimension row that stores precomputed attributes for date D, such as weekday, week, month,
 * quarter, year, holiday and work-day flags, and the same day last year.
 */
namespace BraroLio.Portal.Model.Entities;

public class DimDate
{
    public DateTime D { get; set; }
    public DateTime? Dt { get; set; }
    public DateTime? Dt2 { get; set; }
    public int? Dow { get; set; }
    public string? DayName { get; set; }
    public int? DayOfMonth { get; set; }
    public int? DayOfYear { get; set; }
    public int? WeekOfMonth { get; set; }
    public int? WeekOfYear { get; set; }
    public int? Month { get; set; }
    public string? MonthName { get; set; }
    public int? Quarter { get; set; }
    public int? Year { get; set; }
    public string? DayType { get; set; }
    /// <summary>
    /// IsFirstSunDay and IsDayLightSavings are ints while IsHoliday is a bool, so they compare
    /// against numbers rather than true or false.
    /// </summary>
    public int IsFirstSunDay { get; set; }
    public int IsDayLightSavings { get; set; }
    public bool IsHoliday { get; set; }
    public bool? WorkDay { get; set; }
    public int? DowEqiv { get; set; }
    public int Season { get; set; }
    public DateTime? SameDayLastYear { get; set; }
}
