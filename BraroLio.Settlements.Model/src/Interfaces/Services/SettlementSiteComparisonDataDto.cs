/*
 * Holds a per-case comparison for one participant, with the same totals and child walk as the tree
 * nodes, though it does not implement ISettlementComparisonNode. NodeValue joins case and
 * participant, so case 3 for participant ABC gives 3-ABC. OrgCode plays no part in it.
 */
using BraroLio.Settlements.Model.Helpers;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementSiteComparisonDataDto
{
    public string ParticipantCode { get; set; } = string.Empty;
    
    public string OrgCode { get; set; } = string.Empty;

    public int SettlementCase { get; set; }
    
    public string NodeValue { get => $"{SettlementCase}-{ParticipantCode}"; }
    
    public string NodeText { get => $"Case {SettlementCase}"; }
    
    public decimal Volume { get => ComparisonHelper.CalcVolume(Differences); }
    
    public decimal VolumeDiff { get => ComparisonHelper.CalcVolumeDiff(Differences); }
    
    public decimal Money { get => ComparisonHelper.CalcMoney(Differences); }
    
    public decimal MoneyDIff { get => ComparisonHelper.CalcMoneyDiff(Differences); }

    public List<SettlementDiffItemDto> Differences { get; set; } = [];

    public List<SettlementComparisonMeterDataAgentDto> MeterDataAgents { get; set; } = [];
    
    public List<ISettlementComparisonNode> Children => [.. MeterDataAgents];
}
