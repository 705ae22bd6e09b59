/*
 * Read-only node of a comparison tree. Each node carries volume and money figures, their
 * differences and detail items, plus child nodes of the same type.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface ISettlementComparisonNode
{
    public string NodeValue { get; }

    public string NodeText { get; }

    public decimal Volume { get; }

    public decimal VolumeDiff { get; }

    public decimal Money { get; }

    public decimal MoneyDIff { get; }

    public List<SettlementDiffItemDto> Differences { get; }

    public List<ISettlementComparisonNode> Children { get; }
}
