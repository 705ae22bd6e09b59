/*
 * Defines a comparison tree whose levels go Area, transmission node, meter data agent and meter
 * type, with meter type as the leaf. Every node carries its own list of SettlementDiffItemDto,
 * exposed as Differences. Each node works out Volume, VolumeDiff, Money and MoneyDIff by passing
 * that list to ComparisonHelper on each read. The totals therefore follow the node's own list, not
 * a sum over its children. Children copies the typed child list into a new interface list on each
 * read, which lets callers walk any level through ISettlementComparisonNode.
 */
using System.Collections.Generic;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Helpers;

namespace BraroLio.Settlements.Model.Interfaces.Services;


/// <summary>
/// Common shape that lets code walk a tree of mixed levels without knowing each level's type.
/// NodeValue is the raw key and NodeText a labelled form of it.
/// </summary>
public interface ISettlementComparisonNode
{
    int? SettlementCase { get; set; }
    int? ContractYear { get; set; }
    int? WeekNo { get; set; }
    SettlementRunStatus? Status { get; set; }
    public string NodeValue { get; }
    public List<SettlementDiffItemDto> Differences { get; }
    public string NodeText { get; }
    public decimal Volume { get; }
    public decimal VolumeDiff { get; }
    public decimal Money { get; }
    public decimal MoneyDIff { get; }
    public List<ISettlementComparisonNode> Children { get; }
}

public class SettlementComparisonAreaDto : ISettlementComparisonNode
{
    public string Area { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> AreaDifferences { get; set; } = [];
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue => Area;
    public List<SettlementDiffItemDto> Differences => AreaDifferences;
    /// <summary>
    /// The label is the key with a prefix, so area 5 reads Area 5.
    /// </summary>
    public string NodeText => $"Area {Area}";
    /// <summary>
    /// Recomputed from AreaDifferences on every read; nothing is cached, so changes to the list
    /// show up at once.
    /// </summary>
    public decimal Volume => ComparisonHelper.CalcVolume(AreaDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(AreaDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(AreaDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(AreaDifferences);

    public List<SettlementComparisonTniDto> TransmissionNodes { get; set; } = [];
    /// <summary>
    /// A new list on each read: adding to Children does not change TransmissionNodes, so build the
    /// tree through the typed list.
    /// </summary>
    public List<ISettlementComparisonNode> Children => [.. TransmissionNodes];
}

public class SettlementComparisonTniDto : ISettlementComparisonNode
{
    public string Tni { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> TniDifferences { get; set; } = [];
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }
    public string NodeValue => Tni;
    public List<SettlementDiffItemDto> Differences => TniDifferences;
    public string NodeText => $"Tni {Tni}";
    public decimal Volume => ComparisonHelper.CalcVolume(TniDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(TniDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(TniDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(TniDifferences);

    public List<SettlementComparisonMeterDataAgentDto> MeterDataAgents { get; set; } = [];
    /// <summary>
    /// Same copy-on-read rule as the other levels; add agents to MeterDataAgents.
    /// </summary>
    public List<ISettlementComparisonNode> Children => [.. MeterDataAgents];
}

public class SettlementComparisonMeterDataAgentDto : ISettlementComparisonNode
{
    public string MeterDataAgent { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> MeterDataAgentDifferences { get; set; } = [];

    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }

    public string NodeValue => MeterDataAgent;
    public List<SettlementDiffItemDto> Differences => MeterDataAgentDifferences;
    /// <summary>
    /// An agent code ABC is shown as MDP ABC.
    /// </summary>
    public string NodeText => $"MDP {MeterDataAgent}";
    public decimal Volume => ComparisonHelper.CalcVolume(MeterDataAgentDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(MeterDataAgentDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(MeterDataAgentDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(MeterDataAgentDifferences);

    public List<SettlementComparisonMeterTypeDto> MeterTypes { get; set; } = [];
    public List<ISettlementComparisonNode> Children => [.. MeterTypes];
}

public class SettlementComparisonMeterTypeDto : ISettlementComparisonNode
{
    public string MeterTypeCode { get; set; } = string.Empty;
    public List<SettlementDiffItemDto> MeterTypeDifferences { get; set; } = [];

    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public SettlementRunStatus? Status { get; set; }

    public string NodeValue => MeterTypeCode;
    public List<SettlementDiffItemDto> Differences => MeterTypeDifferences;
    public string NodeText => $"Meter Type {(MeterTypeCode == "I" ? "Interval" : "Cumulative")}";
    public decimal Volume => ComparisonHelper.CalcVolume(MeterTypeDifferences);
    public decimal VolumeDiff => ComparisonHelper.CalcVolumeDiff(MeterTypeDifferences);
    public decimal Money => ComparisonHelper.CalcMoney(MeterTypeDifferences);
    public decimal MoneyDIff => ComparisonHelper.CalcMoneyDiff(MeterTypeDifferences);

    /// <summary>
    /// Leaf level: returns a fresh empty list, so a tree walk stops here.
    /// </summary>
    public List<ISettlementComparisonNode> Children => [];
}
