/*
 * Settlement figures for one TNI in one case and contract week, with its region, area and state,
 * billing and market gross MWh, and settlement status and meter-data flags. String properties have
 * no initialiser and stay null until assigned.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewTniDetails
{
    public string Tni { get; set; }
    public string TniDescription { get; set; }
    public string RegionCode { get; set; }
    public string AreaCode { get; set; }
    public string State { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool LatestCase { get; set; }
    public bool Authorized { get; set; }
    public decimal BillingGrossMWh { get; set; }
    public decimal MarketGrosMWh { get; set; }
    public int SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
    public SettlementRunStatus SettlementStatus { get; set; }
    public string SettlementStatusText { get; set; }
}
