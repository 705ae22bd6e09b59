/*
 * Represents one labelled comparison row of a market value against a billed value. Its text
 * methods format either the raw values with Unit, or the values scaled by AltFactor with AltUnit,
 * chosen by the alt flag. Format applies to both views.
 */
using System;
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class SettlementDiffItemDto
{
    public string Label { get; set; } = string.Empty;
    public string Unit { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public ComparisonItemType ItemType { get; set; }

    public string UnitText(bool alt)
    {
        if (!alt)
        {
            return Unit;
        }
        else
        {
            return AltUnit;
        }
    }

    /// <summary>
    /// The default gives three decimals. ProcessDiffs overrides it with "#,##0" for counts and "c"
    /// for currency.
    /// </summary>
    public string Format { get; set; } = "#,##0.000";
    public decimal? Market { get; set; }
    public decimal? Billed { get; set; }


    public string MarketText(bool alt)
    {
        if (!alt)
        {
            return Market?.ToString(Format) ?? string.Empty;
        }
        else
        {
            return AltMarket?.ToString(Format) ?? string.Empty;
        }
    }

    public string BilledText(bool alt)
    {
        if (!alt)
        {
            return Billed?.ToString(Format) ?? string.Empty;
        }
        else
        {
            return AltBilled?.ToString(Format) ?? string.Empty;
        }
    }

    /// <summary>
    /// Nulls count as zero here, so this is never null. For example, Market 10 with a null Billed
    /// gives a Diff of 10.
    /// </summary>
    public decimal? Diff => (Market ?? 0) - (Billed ?? 0);

    public string DiffText(bool alt)
    {
        if (!alt)
        {
            return Diff?.ToString(Format) ?? string.Empty;
        }
        else
        {
            return AltDiff?.ToString(Format) ?? string.Empty;
        }
    }

    /// <summary>
    /// Measures the gap relative to the average magnitude and clamps it to the range 0 to 1. For
    /// example, 110 against 90 gives 20 / 100 = 0.2.
    /// </summary>
    public decimal? DiffPercentage
    {
        get 
        {
            decimal mm = Market ?? 0;
            decimal bb = Billed ?? 0;

            if (mm == bb) return 0;
            if (Math.Abs(mm + bb) <= 0) return 0;
            // Values of opposite sign, or zero against a non-zero value, return 1. Equal values,
            // and values whose sum is zero such as 5 and −5, have already returned 0.
            if (Math.Sign(mm) != Math.Sign(bb)) return 1;
            // work out diff percentage against the average of the values

            //[0 .. 1]
            var percent = Math.Round(Math.Abs(mm - bb) / (Math.Abs(mm + bb) / 2), 4);
            if (percent < 0) return 0;
            // Values of the same sign can exceed 1 before this clamp. For example, 100 against 1
            // gives 99 / 50.5 ≈ 1.96, which is reported as 1.
            if (percent > 1) return 1;

            return percent;
        }
    }

    public string DiffPercentageText
    {
        get
        {
            return $"{this.DiffPercentage:P2}";
        }
    }

    public decimal AltFactor { get; set; } = 1;
    public string AltUnit { get; set; } = string.Empty;

    /// <summary>
    /// Unlike Diff, these results stay null when a side is null. AltDiff is therefore null if
    /// either Market or Billed is missing.
    /// </summary>
    public decimal? AltMarket => (Market * AltFactor);

    public decimal? AltBilled => (Billed * AltFactor);

    public decimal? AltDiff => AltMarket - AltBilled;
}
