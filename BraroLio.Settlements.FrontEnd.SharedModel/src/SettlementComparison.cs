/*
 * Builds a five-level comparison tree of market against billed settlement figures: region, area,
 * transmission node, meter data agent and meter type. Every level implements
 * ISettlementComparisonNode and exposes its own difference rows through Differences and its next
 * level down through Children. ComparisonHelper.ProcessDiffs turns one IViewSettlementCompare
 * record into a fixed, ordered list of difference rows. The Calc methods read that list back to
 * give each node its headline Volume and Money figures. The nodes cache nothing, so changing a
 * difference list changes those figures on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace BraroLio.Settlements.FrontEnd.SharedModel;
/// <summary>
/// Root of the tree. Differences returns the same list object as RegionDifferences, so generic node
/// code and level-specific code read and modify one list.
/// </summary>
public class SettlementComparisonRegionDto : ISettlementComparisonNode
{
    public string Region { get; set; } = string.Empty;
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public List<SettlementDiffItemDto> Differences => this.RegionDifferences;
    public List<SettlementDiffItemDto> RegionDifferences { get; set; } = [];
    public List<SettlementComparisonAreaDto> Areas { get; set; } = [];
    public string NodeValue => Region;
    public string NodeText => "Region " + Region;

    /// <summary>
    /// Volume and VolumeDiff come from the first usable metered-type row, and Money and MoneyDIff
    /// from the TotalDollars row. Each is recomputed on every get, and is 0 when no matching row
    /// has a value.
    /// </summary>
    public decimal Volume => ComparisonHelper.CalcVolume(RegionDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(RegionDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(RegionDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(RegionDifferences);

    /// <summary>
    /// Cast and ToList build a new list on each access. Adding or removing items in the returned
    /// list leaves Areas unchanged, although the node objects themselves are shared.
    /// </summary>
    public List<ISettlementComparisonNode> Children => Areas.Cast<ISettlementComparisonNode>().ToList();
}

/// <summary>
/// Second level, under a region. Its shape matches the region node, and Differences aliases
/// AreaDifferences.
/// </summary>
public class SettlementComparisonAreaDto : ISettlementComparisonNode
{
    public string Area { get; set; } = string.Empty;
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue => Area;
    public List<SettlementDiffItemDto> Differences => AreaDifferences;
    public List<SettlementDiffItemDto> AreaDifferences { get; set; } = [];
    public List<SettlementComparisonTniDto> TransmissionNodes { get; set; } = [];
    public string NodeText => "Area " + Area;

    public decimal Volume => ComparisonHelper.CalcVolume(AreaDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(AreaDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(AreaDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(AreaDifferences);

    public List<ISettlementComparisonNode> Children => TransmissionNodes.Cast<ISettlementComparisonNode>().ToList();
}

/// <summary>
/// Third level, under an area. Its children are the meter data agent nodes, and Differences aliases
/// TniDifferences.
/// </summary>
public class SettlementComparisonTniDto : ISettlementComparisonNode
{
    public string Tni { get; set; } = string.Empty;
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue =>  Tni;
    public List<SettlementDiffItemDto> Differences => TniDifferences;
    public List<SettlementDiffItemDto> TniDifferences { get; set; } = [];
    public List<SettlementComparisonMeterDataAgentDto> MeterDataAgents { get; set; } = [];

    public string NodeText => "Tni " + Tni;

    public decimal Volume => ComparisonHelper.CalcVolume(TniDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(TniDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(TniDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(TniDifferences);
    public List<ISettlementComparisonNode> Children => MeterDataAgents.Cast<ISettlementComparisonNode>().ToList();
}

/// <summary>
/// Fourth level, under a transmission node. Its display text uses the prefix "MDP" rather than the
/// property name.
/// </summary>
public class SettlementComparisonMeterDataAgentDto: ISettlementComparisonNode
{
    public string MeterDataAgent { get; set; } = string.Empty;
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue => MeterDataAgent;
    public List<SettlementDiffItemDto> Differences => MeterDataAgentDifferences;
    public List<SettlementDiffItemDto> MeterDataAgentDifferences { get; set; } = [];
    public List<SettlementComparisonMeterTypeDto> MeterTypes { get; set; } = [];
    public string NodeText => "MDP " + MeterDataAgent;

    public decimal Volume => ComparisonHelper.CalcVolume(MeterDataAgentDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(MeterDataAgentDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(MeterDataAgentDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(MeterDataAgentDifferences);
    public List<ISettlementComparisonNode> Children => MeterTypes.Cast<ISettlementComparisonNode>().ToList();
}

/// <summary>
/// Leaf level of the tree. It has no children, so traversal through Children stops here.
/// </summary>
public class SettlementComparisonMeterTypeDto: ISettlementComparisonNode
{
    public string MeterTypeCode { get; set; } = string.Empty;
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue => MeterTypeCode;
    public List<SettlementDiffItemDto> Differences => MeterTypeDifferences;
    public List<SettlementDiffItemDto> MeterTypeDifferences { get; set; } = [];
    /// <summary>
    /// Only the exact code "I" shows as Interval. Any other value, including an empty string, shows
    /// as Cumulative.
    /// </summary>
    public string NodeText => "Meter Type " + (MeterTypeCode == "I" ? "Interval" : "Cumulative");

    public decimal Volume => ComparisonHelper.CalcVolume(MeterTypeDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(MeterTypeDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(MeterTypeDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(MeterTypeDifferences);
    /// <summary>
    /// A new empty list on each get, so the leaf always reports no children.
    /// </summary>
    public List<ISettlementComparisonNode> Children => [];
}

/// <summary>
/// Builds difference rows and extracts the headline figures that the tree nodes read.
/// </summary>
public static class ComparisonHelper
{
    /// <summary>
    /// With a non-null record this returns 12 rows in this fixed order: sites, metered, RM21, RM16,
    /// gross cost, gross price, UFE, UFE cost, UFE price, total, total cost and total price.
    /// Lookups that take the first row of a type depend on this order.
    /// </summary>
    public static List<SettlementDiffItemDto> ProcessDiffs(IViewSettlementCompare compare)
    {
        // A null record still yields a one-item list. That single row has null Market and Billed
        // values, so the Calc methods on it return 0 rather than failing.
        if (compare == null)
        {
            return [new SettlementDiffItemDto()];
        }

        List<SettlementDiffItemDto> settlementDiffItemDtoList = new List<SettlementDiffItemDto>();
        // Site counts use a whole-number format. An AltFactor of 1 makes the alternate view show
        // the same number.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Sites, Billed = compare.BillingSites, Market = compare.MarketSites, Label = "Sites", Format = "#,##0", AltFactor = 1M });
        // An AltFactor of 1000 converts MWh to kWh in the alternate view. For example, 1.5 MWh
        // shows as 1,500.000 kWh, using the default three-decimal format.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Metered, Billed = compare.BillingGrossMwh, Market = compare.MarketGrossMwh, Label = "Metered (inc DLF)", Unit = "MWh", AltFactor = 1000M, AltUnit = "kWh" });
        // The RM21 and RM16 rows both reuse BillingGrossMwh as the billed side. They differ only
        // in which market level figure they compare it with.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Rm21Report, Billed = compare.BillingGrossMwh, Market = compare.Level1GrossMwh, Label = "TNI RM21 report", Unit = "MWh", AltFactor = 1000M, AltUnit = "kWh" });
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Rm16Report, Billed = compare.BillingGrossMwh, Market = compare.Level2GrossMwh, Label = "NMI RM16 report", Unit = "MWh", AltFactor = 1000M, AltUnit = "kWh" });
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.RawCost, Billed = compare.BillingGrossCost, Market = compare.MarkerGrossCost, Label = "Gross Cost", Format = "c", AltFactor = 1M });

        // A price is set only when both cost and MWh are present and the MWh is not zero, which
        // prevents division by zero. For example, a cost of 5000 over 100 MWh gives 50.0000 $/MWh.
        // Otherwise the price stays null and shows as blank.
        decimal? marketGrossPrice = null;
        if (compare.MarketGrossMwh.HasValue && compare.MarkerGrossCost.HasValue && compare.MarketGrossMwh.Value != 0M)
        {
            marketGrossPrice = Math.Round(compare.MarkerGrossCost.Value / compare.MarketGrossMwh.Value, 4);
        }

        decimal? billingGrossPrice = null;
        if (compare.BillingGrossMwh.HasValue && compare.BillingGrossCost.HasValue && compare.BillingGrossMwh.Value != 0M)
        {
            billingGrossPrice = Math.Round(compare.BillingGrossCost.Value / compare.BillingGrossMwh.Value, 4);
        }

        // An AltFactor of 0.1 turns $/MWh into c/kWh. For example, 50 $/MWh becomes 5 c/kWh, since
        // 100 cents spread over 1000 kWh is one tenth.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto()
        {
            ItemType = ComparisonItemType.AvgPrice,
            Billed = billingGrossPrice,
            Market = marketGrossPrice,
            Label = "Gross Price",
            Unit = "$/MWh",
            AltFactor = 0.1M,
            AltUnit = "c/kWh"
        });

        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Ufe, Billed = compare.BillingUfeExportedMwh, Market = compare.MarketUfeExportedMwh, Label = "Ufe", Unit = "MWh", AltFactor = 1000M, AltUnit = "kWh" });
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.UfeCost, Billed = compare.BillingUfeCost, Market = compare.MarketUfeCost, Label = "Ufe Cost", Format = "c", AltFactor = 1M });

        decimal? marketUfePrice = null;
        if (compare.MarketUfeExportedMwh.HasValue && compare.MarketUfeCost.HasValue && compare.MarketUfeExportedMwh.Value != 0M)
        {
            marketUfePrice = Math.Round(compare.MarketUfeCost.Value / compare.MarketUfeExportedMwh.Value, 4);
        }

        decimal? billingUfePrice = null;
        if (compare.BillingUfeExportedMwh.HasValue && compare.BillingUfeCost.HasValue && compare.BillingUfeExportedMwh.Value != 0M)
        {
            billingUfePrice = Math.Round(compare.BillingUfeCost.Value / compare.BillingUfeExportedMwh.Value, 4);
        }

        // The gross, UFE and total price rows all share ItemType AvgPrice and differ only by
        // Label. A first-match lookup on AvgPrice would return the gross price row.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto()
        {
            ItemType = ComparisonItemType.AvgPrice,
            Billed = billingUfePrice,
            Market = marketUfePrice,
            Label = "UFE Price",
            Unit = "$/MWh",
            AltFactor = 0.1M,
            AltUnit = "c/kWh"
        });
        // The TotalDollars row added next is the one that CalcMoney and CalcMoneyDiff read.
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.Total, Billed = compare.BillingNetMwh, Market = compare.MarketNetMwh, Label = "Total", Unit = "MWh", AltFactor = 1000M, AltUnit = "kWh" });
        settlementDiffItemDtoList.Add(new SettlementDiffItemDto() { ItemType = ComparisonItemType.TotalDollars, Billed = compare.BillingNetCost, Market = compare.MarketNetCost, Label = "Total Cost", Format = "c", AltFactor = 1M });

        decimal? marketTotalPrice = null;
        // Same guard and four-decimal rounding as the gross and UFE prices, applied to the net
        // figures.
        if (compare.MarketNetMwh.HasValue && compare.MarketNetCost.HasValue && compare.MarketNetMwh.Value != 0M)
        {
            marketTotalPrice = Math.Round(compare.MarketNetCost.Value / compare.MarketNetMwh.Value, 4);
        }

        decimal? billingTotalPrice = null;
        if (compare.BillingNetCost.HasValue && compare.BillingNetMwh.HasValue && compare.BillingNetMwh.Value != 0M)
        {
            billingTotalPrice = Math.Round(compare.BillingNetCost.Value / compare.BillingNetMwh.Value, 4);
        }

        settlementDiffItemDtoList.Add(new SettlementDiffItemDto()
        {
            ItemType = ComparisonItemType.AvgPrice,
            Billed = billingTotalPrice,
            Market = marketTotalPrice,
            Label = "Total Price",
            Unit = "$/MWh",
            AltFactor = 0.1M,
            AltUnit = "c/kWh"
        });

        return settlementDiffItemDtoList;
    }

    /// <summary>
    /// Picks the row that drives a node's volume. It prefers metered, then RM21, then RM16, each
    /// only when both Billed and Market have values. For example, if metered has a null Billed
    /// value but RM21 has both values, the RM21 row is used.
    /// </summary>
    static SettlementDiffItemDto GetVolumeCompare(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        if (settlementDiffItemDtoList == null) return new SettlementDiffItemDto();

        var meteredResult = settlementDiffItemDtoList.Where(x => x.ItemType == ComparisonItemType.Metered && x.Billed.HasValue && x.Market.HasValue).FirstOrDefault();
        if (meteredResult != null) return meteredResult;

        var rm21Result = settlementDiffItemDtoList.Where(x => x.ItemType == ComparisonItemType.Rm21Report && x.Billed.HasValue && x.Market.HasValue).FirstOrDefault();
        if (rm21Result != null) return rm21Result;

        var rm16Result = settlementDiffItemDtoList.Where(x => x.ItemType == ComparisonItemType.Rm16Report && x.Billed.HasValue && x.Market.HasValue).FirstOrDefault();
        if (rm16Result != null) return rm16Result;

        // Last fallback: the first of the three volume rows, in list order, that has at least a
        // Market value, even if Billed is null.
        var itemResult = settlementDiffItemDtoList.Where(x => new ComparisonItemType[] { ComparisonItemType.Metered, ComparisonItemType.Rm21Report, ComparisonItemType.Rm16Report }.Contains( x.ItemType )&& x.Market.HasValue).FirstOrDefault();
        if (itemResult != null) return itemResult;

        // When no row qualifies, an empty row is returned, so callers see null Market and zero
        // Diff instead of null.
        return new SettlementDiffItemDto();
    }

    /// <summary>
    /// The market side of the chosen volume row, or 0 when it has none.
    /// </summary>
    public static decimal CalcVolume(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        var settlementDiffItemDtoResult = GetVolumeCompare(settlementDiffItemDtoList);

        return settlementDiffItemDtoResult.Market ?? 0M;
    }
    /// <summary>
    /// Diff is Market minus Billed, with nulls counted as 0. A positive result means the market
    /// exceeds the billed amount.
    /// </summary>
    public static decimal CalcVolumeDiff(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        var settlementDiffItemDtoResult = GetVolumeCompare(settlementDiffItemDtoList);

        return settlementDiffItemDtoResult.Diff ?? 0M;
    }

    /// <summary>
    /// Reads the market side of the first TotalDollars row. A null list, a missing row or a null
    /// value each give 0.
    /// </summary>
    public static decimal CalcMoney(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        if (settlementDiffItemDtoList == null) return 0M;

        var result = settlementDiffItemDtoList.Where(x => x.ItemType == ComparisonItemType.TotalDollars).FirstOrDefault()?.Market;

        return result ?? 0M;
    }

    /// <summary>
    /// The market-minus-billed difference of the first TotalDollars row, or 0 when there is no such
    /// row.
    /// </summary>
    public static decimal CalcMoneyDiff(List<SettlementDiffItemDto> settlementDiffItemDtoList)
    {
        if (settlementDiffItemDtoList == null) return 0M;

        var result = settlementDiffItemDtoList.Where(x => x.ItemType == ComparisonItemType.TotalDollars).FirstOrDefault()?.Diff;

        return result ?? 0M;
    }
}
