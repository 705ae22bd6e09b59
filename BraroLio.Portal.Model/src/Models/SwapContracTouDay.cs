/*
 * Defines time-of-use seasons bounded by a from month and date and a to month and date,
 * time-of-use day bands bounded by hours and minutes, and links between swap contracts and sites.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models;

public class TouSeason
{
    /// <summary>
    /// The null! initialiser leaves the value null on construction while silencing nullable
    /// warnings, so callers must set it.
    /// </summary>
    public string TouName { get; set; } = null!;

    public int LineNum { get; set; }

    public int FromMonth { get; set; }

    public int FromDate { get; set; }

    public int ToMonth { get; set; }

    public int ToDate { get; set; }

    public string SeasonType { get; set; } = null!;
}

public class SwapContracTouDay
{
    public string TouName { get; set; } = null!;

    public int LineNum { get; set; }

    public string TouClassification { get; set; } = null!;

    /// <summary>
    /// This is the only string here with a non-null default.
    /// </summary>
    public string DefaultTouClass { get; set; } = "OffPeak";

    public string SeasonType { get; set; } = null!;

    public int FromHour { get; set; }

    public int FromMinute { get; }

    public int ToHour { get; set; }

    public int ToMinute { get; }

    public eTouDayType DayType { get; set; }
}

public class SwapContractSites
{
    public string? AccountNumber { get; set; }

    public string SwapContract { get; set; } = null!;

    public string Nmi { get; set; } = null!;
}
