/*
 * Turns a settlement comparison view into billed-versus-market rows and reads figures back out of
 * them. ProcessDiffs builds a fixed, ordered list of twelve rows: site counts, volumes, costs, and
 * average prices derived from cost over volume. Each row is tagged with an item type, label,
 * display format or units, and an alternate-unit factor. The extension methods query such a list:
 * CalcVolume and CalcVolumeDiff pick one volume row through GetVolumeCompare's fallback order,
 * while CalcMoney and CalcMoneyDiff read the TotalDollars row. Diff is read from each item and
 * never set here, and null inputs end in an empty item or zero rather than an exception.
 */
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Interfaces.Services;
using BraroLio.Settlements.Model.ViewModels;

namespace BraroLio.Settlements.Model.Helpers;

public static class ComparisonHelper
{
    /// <summary>
    /// Rows come in this order: sites, metered, RM21, RM16, gross cost, gross price, UFE, UFE cost,
    /// UFE price, total, total cost, total price. Three rows share ItemType AvgPrice, so a lookup
    /// by that type alone returns the gross price row first; only Label tells them apart.
    /// </summary>
    public static List<SettlementDiffItemDto> ProcessDiffs(IViewSettlementCompare compare)
    {
        // A null view gives a one-item list holding a blank item, not an empty list.
        if (compare == null)
        {
            return new List<SettlementDiffItemDto> { new SettlementDiffItemDto() };
        }

        var items = new List<SettlementDiffItemDto>();

        // Format #,##0 shows a whole count with thousands separators, so 12345 reads 12,345. No
        // AltUnit is set, and AltFactor is 1.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Sites,
                Billed = compare.BillingSites,
                Market = compare.MarketSites,
                Label = "Sites",
                Format = "#,##0",
                AltFactor = 1
            }
        );
        // AltFactor 1000 matches the step from MWh to kWh: 2.5 MWh is 2,500 kWh.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Metered,
                AltFactor = 1000m,
                Billed = compare.BillingGrossMwh,
                Market = compare.MarketGrossMwh,
                Label = "Metered (inc DLF)",
                Unit = "MWh",
                AltUnit = "kWh"
            }
        );
        // The RM21 and RM16 rows reuse the billed gross volume, setting it against the Level1 and
        // Level2 market volumes respectively.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Rm21Report,
                AltFactor = 1000m,
                Billed = compare.BillingGrossMwh,
                Market = compare.Level1GrossMwh,
                Label = "TNI RM21 report",
                Unit = "MWh",
                AltUnit = "kWh"
            }
        );
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Rm16Report,
                AltFactor = 1000m,
                Billed = compare.BillingGrossMwh,
                Market = compare.Level2GrossMwh,
                Label = "NMI RM16 report",
                Unit = "MWh",
                AltUnit = "kWh"
            }
        );

        // Format c is the .NET currency format, so the symbol and decimals follow the current
        // culture.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.RawCost,
                AltFactor = 1,
                Billed = compare.BillingGrossCost,
                Market = compare.MarkerGrossCost,
                Label = "Gross Cost",
                Format = "c"
            }
        );

        // Average price is cost over volume rounded to four places. It is null when either value
        // is null or the volume is zero, which keeps the division from throwing. Example: 10,000
        // over 123 MWh is 81.30081..., stored as 81.3008.
        var marketGrossAvgPrice = compare.MarketGrossMwh != null
                                       && compare.MarkerGrossCost != null
                                       && compare.MarketGrossMwh != 0
            ? Math.Round(compare.MarkerGrossCost.Value / compare.MarketGrossMwh.Value, 4)
            : (decimal?)null;

        var billedGrossAvgPrice = compare.BillingGrossMwh != null
                                       && compare.BillingGrossCost != null
                                       && compare.BillingGrossMwh != 0
            ? Math.Round(compare.BillingGrossCost.Value / compare.BillingGrossMwh.Value, 4)
            : (decimal?)null;
        // AltFactor 0.1 turns $/MWh into c/kWh: 81.3008 $/MWh is 8,130.08 cents per 1,000 kWh, or
        // 8.13008 c/kWh.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.AvgPrice,
                AltFactor = 0.1m,
                Billed = billedGrossAvgPrice,
                Market = marketGrossAvgPrice,
                Label = "Gross Price",
                Unit = "$/MWh",
                AltUnit = "c/kWh",
            }
        );

        // The UFE rows follow the same volume, cost and price pattern as the gross rows, using the
        // exported UFE figures.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Ufe,
                AltFactor = 1000m,
                Billed = compare.BillingUfeExportedMwh,
                Market = compare.MarketUfeExportedMwh,
                Label = "Ufe",
                Unit = "MWh",
                AltUnit = "kWh"
            }
        );

        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.UfeCost,
                AltFactor = 1,
                Billed = compare.BillingUfeCost,
                Market = compare.MarketUfeCost,
                Label = "Ufe Cost",
                Format = "c"
            }
        );

        var marketUfeAvgPrice = compare.MarketUfeExportedMwh != null
                                        && compare.MarketUfeCost != null
                                        && compare.MarketUfeExportedMwh != 0
            ? Math.Round(compare.MarketUfeCost.Value / compare.MarketUfeExportedMwh.Value, 4)
            : (decimal?)null;

        var billedUfeAvgPrice = compare.BillingUfeExportedMwh != null
                                       && compare.BillingUfeCost != null
                                       && compare.BillingUfeExportedMwh != 0
            ? Math.Round(compare.BillingUfeCost.Value / compare.BillingUfeExportedMwh.Value, 4)
            : (decimal?)null;

        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.AvgPrice,
                AltFactor = 0.1m,
                Billed = billedUfeAvgPrice,
                Market = marketUfeAvgPrice,
                Label = "UFE Price",
                Unit = "$/MWh",
                AltUnit = "c/kWh"
            }
        );

        // Total and Total Cost use net volume and net cost; the TotalDollars row is the one that
        // CalcMoney and CalcMoneyDiff read.
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.Total,
                AltFactor = 1000m,
                Billed = compare.BillingNetMwh,
                Market = compare.MarketNetMwh,
                Label = "Total",
                Unit = "MWh",
                AltUnit = "kWh"
            }
        );
        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.TotalDollars,
                AltFactor = 1,
                Billed = compare.BillingNetCost,
                Market = compare.MarketNetCost,
                Label = "Total Cost",
                Format = "c"
            }
        );

        var marketNetAvgPrice = compare.MarketNetMwh != null
                                    && compare.MarketNetCost != null
                                    && compare.MarketNetMwh != 0
            ? Math.Round(compare.MarketNetCost.Value / compare.MarketNetMwh.Value, 4)
            : (decimal?)null;

        // Checks cost before volume, unlike the other averages, but applies the same null and zero
        // rules.
        var billedNetAvgPrice = compare.BillingNetCost != null
                                && compare.BillingNetMwh != null
                                && compare.BillingNetMwh != 0
            ? Math.Round(compare.BillingNetCost.Value / compare.BillingNetMwh.Value, 4)
            : (decimal?)null;

        items.Add(
            new SettlementDiffItemDto
            {
                ItemType = ComparisonItemType.AvgPrice,
                AltFactor = 0.1m,
                Billed = billedNetAvgPrice,
                Market = marketNetAvgPrice,
                Label = "Total Price",
                Unit = "$/MWh",
                AltUnit = "c/kWh"
            }
        );

        return items;
    }

    /// <summary>
    /// Chooses the volume row by preference: Metered with both sides set, then RM21 with both, then
    /// RM16 with both. Failing those, it takes the first of the three types in list order that has
    /// a market value, and otherwise an empty item. Example: if the metered billed volume is null
    /// but both RM21 values are set, the RM21 row wins.
    /// </summary>
    private static SettlementDiffItemDto GetVolumeCompare(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        // A fresh empty item is returned both for a null list and when no row qualifies.
        var emptyItem = new SettlementDiffItemDto();
        if (settlementDiffItemDtoList == null)
        {
            return emptyItem;
        }

        var item = settlementDiffItemDtoList.Where(
                                                x => x.ItemType == ComparisonItemType.Metered
                                                  && x.Billed != null
                                                  && x.Market != null
                                            )
                                            .FirstOrDefault();

        if (item != null)
        {
            return item;
        }

        item = settlementDiffItemDtoList.Where(
                                            x => x.ItemType == ComparisonItemType.Rm21Report
                                              && x.Billed != null
                                              && x.Market != null
                                        )
                                        .FirstOrDefault();

        if (item != null)
        {
            return item;
        }

        item = settlementDiffItemDtoList.Where(
                                            x => x.ItemType == ComparisonItemType.Rm16Report
                                              && x.Billed != null
                                              && x.Market != null
                                        )
                                        .FirstOrDefault();

        if (item != null)
        {
            return item;
        }

        // This last pass ignores Billed. In a list built by ProcessDiffs it meets the Metered row
        // before RM21 and RM16, so list order decides the winner.
        item = settlementDiffItemDtoList.Where(
                                            x => new[]
                                                 {
                                                     ComparisonItemType.Metered,
                                                     ComparisonItemType.Rm21Report,
                                                     ComparisonItemType.Rm16Report
                                                 }.Contains(x.ItemType)
                                              && x.Market != null
                                        )
                                        .FirstOrDefault();

        if (item != null)
        {
            return item;
        }

        // Default case: return an empty item
        return emptyItem;
    }

    /// <summary>
    /// Returns the chosen row's market volume, or 0 when it has none.
    /// </summary>
    public static decimal CalcVolume(this List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        var compareResult = GetVolumeCompare(settlementDiffItemDtoList);
        return compareResult.Market ?? 0;
    }

    /// <summary>
    /// Returns the chosen row's Diff, or 0 when that is null; Diff comes from the item itself and
    /// is not set in this class.
    /// </summary>
    public static decimal CalcVolumeDiff(this List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        var compareResult = GetVolumeCompare(settlementDiffItemDtoList);
        return compareResult.Diff ?? 0;
    }

    /// <summary>
    /// Returns the market net cost from the first TotalDollars row, or 0 for a null list, a missing
    /// row or a null value.
    /// </summary>
    public static decimal CalcMoney(this List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        if (settlementDiffItemDtoList == null)
            return 0;

        var item = settlementDiffItemDtoList.Where(
                                                x => x.ItemType == ComparisonItemType.TotalDollars
                                            )
                                            .FirstOrDefault();

        return item?.Market ?? 0;
    }

    /// <summary>
    /// Uses the same lookup as CalcMoney and returns that row's Diff, or 0.
    /// </summary>
    public static decimal CalcMoneyDiff(this List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        if (settlementDiffItemDtoList == null)
            return 0;

        var item = settlementDiffItemDtoList.Where(
                                                x => x.ItemType == ComparisonItemType.TotalDollars
                                            )
                                            .FirstOrDefault();

        return item?.Diff ?? 0;
    }
}
