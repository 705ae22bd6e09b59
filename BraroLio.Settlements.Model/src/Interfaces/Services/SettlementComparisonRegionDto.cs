/*
 * Top level of the comparison tree, holding Areas as its children. Like the other levels, its
 * totals come from ComparisonHelper over its own RegionDifferences on each read. Children is a new
 * list copied from Areas, so add areas through Areas.
 */
using System.Collections.Generic;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Helpers;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementComparisonRegionDto : ISettlementComparisonNode
{
    public string Region { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> RegionDifferences { get; set; } = [];
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public List<SettlementDiffItemDto> Differences => RegionDifferences;
    public string NodeValue => Region;
    /// <summary>
    /// A region N is labelled Region N.
    /// </summary>
    public string NodeText => $"Region {Region}";
    public decimal Volume => ComparisonHelper.CalcVolume(RegionDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(RegionDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(RegionDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(RegionDifferences);

    public List<SettlementComparisonAreaDto> Areas { get; set; } = [];
    public List<ISettlementComparisonNode> Children => [.. Areas];
}
