/*
 * Flat view row for one area's settlement week, with billing and market gross MWh, case, dates,
 * flags and status. Nothing here derives SettlementStatusText from SettlementStatus, and the
 * strings default to null.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewAreaDetails
{
    public string RegionCode { get; set; }
    public string AreaCode { get; set; }
    public string State { get; set; }
    public decimal BillingGrossMWh { get;set; }
    public decimal MarketGrosMWh { get; set; }
    public int SettlementCase { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool LatestCase { get; set; }
    public bool Authorized { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public SettlementRunStatus SettlementStatus { get; set;}
    public string SettlementStatusText { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
}
