/*
 * Builds the market-versus-billed comparison rows for a tree node, and the title naming that node.
 * Each row sums one pair of columns over every row in the given list, so the figures cover the
 * whole selection rather than one record.
 */
using BraroLio.Settlements.FrontEnd.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Utilities;

public static class SettlementDiffItemDtoHelper
{
    /// <summary>
    /// Returns six rows with fixed SortOrder 1 to 6. An empty list gives zero sums throughout, and
    /// only the two total rows set ItemType.
    /// </summary>
    public static List<SettlementDiffItemDto> GenerateSettlementDiffItems(List<CaseTniTotalDto> tniRow)
    {
        return new List<SettlementDiffItemDto>
        {
            new SettlementDiffItemDto
            {
                // Pre UFE rows come first, then UFE, then the with-UFE totals, so SortOrder
                // follows this list order.
                SortOrder = 1,
                Label = $"Pre UFE kWh",

                Market = tniRow.Sum(x => x.AemoTotalKwh),
                Billed = tniRow.Sum(x => x.BillingTotalKwh),
            },
            new SettlementDiffItemDto
            {
                SortOrder = 2,
                Label = $"Pre UFE $",
                Market = tniRow.Sum(x => x.PreUfeAemoTotalDollars),
                Billed = tniRow.Sum(x => x.PreUfeBillingTotalDollars),
            },
            new SettlementDiffItemDto
            {
                SortOrder = 3,
                Label = $"UFE kWh",

                Market = tniRow.Sum(x => x.UfeAemoTotalKwh),
                Billed = tniRow.Sum(x => x.UfeBillingTotalKwh),
            },
            new SettlementDiffItemDto
            {
                SortOrder = 4,
                Label = $"UFE $",
                Market = tniRow.Sum(x => x.UfeAemoTotalDollars),
                Billed = tniRow.Sum(x => x.UfeBillingTotalDollars),
            },
            new SettlementDiffItemDto
            {
                SortOrder = 5,
                Label = $"Total Settlement kWh",

                Market = tniRow.Sum(x => x.AemoTotalKwhWithUfe),
                Billed = tniRow.Sum(x => x.BillingTotalKwhWithUfe),
                ItemType = ComparisonItemType.Volume
            },
            new SettlementDiffItemDto
            {
                SortOrder = 6,
                Label = $"Total Settlement $",
                Market = tniRow.Sum(x => x.DollarAemoTotal),
                Billed = tniRow.Sum(x => x.DollarBillingTotal),
                ItemType = ComparisonItemType.Dollars
            }
        };
    }

    /// <summary>
    /// A null node still yields "Region: ", because each null-conditional part collapses to empty.
    /// </summary>
    public static string GetCompareTitle(TreeNodeModel? node)
    {
        // Blank parts are skipped. For example, Region R1 and Area A2 with empty Tni, Mdp and
        // MeterType give "Region: R1 Area: A2".
        return $"Region: {node?.Region}" +
               (string.IsNullOrWhiteSpace(node?.Area) ? string.Empty : $" Area: {node.Area}") +
               (string.IsNullOrWhiteSpace(node?.Tni) ? string.Empty : $" Tni: {node.Tni}") +
               (string.IsNullOrWhiteSpace(node?.Mdp) ? string.Empty : $" Mdp: {node.Mdp}") +
               (string.IsNullOrWhiteSpace(node?.MeterType) ? string.Empty : $" MeterType: {node.MeterType}");
    }
}
