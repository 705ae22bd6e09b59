/*
 * Per-site settlement row for a participant, region, area and TNI in one contract week and case,
 * holding billing and market gross energy in kWh instead of MWh. String properties have no
 * initialiser and stay null until set.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewSiteCaseDetails
{
    public string ParticipantCode { get; set; }
    public string Region { get; set; }
    public string Area { get; set; }
    public string Tni { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public string Site { get; set; }
    public DateTime StartDate { get; set; }
    public string MeterTypeCode { get; set; }
    public string Mdp { get; set; }
    public string State { get; set; }
    public int SettlementCase { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
    /// <summary>
    /// The status is nullable but starts as SettlementRunStatus.None, so it is null only when null
    /// is assigned explicitly.
    /// </summary>
    public SettlementRunStatus? SettlementStatus { get; set; } = SettlementRunStatus.None;
    public string SettlementStatusText { get; set; }
    public decimal BillingGrosskWh { get; set; }
    public decimal MarketGroskWh { get; set; }
}
