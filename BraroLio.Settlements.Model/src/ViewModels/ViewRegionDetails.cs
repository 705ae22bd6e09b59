/*
 * Settlement figures for one region in one case and contract week, pairing billing and market
 * gross MWh with settlement status and meter-data flags. Its string properties have no
 * initialiser, so they stay null until assigned.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewRegionDetails
{
    public string RegionCode { get; set; }
    public string Area { get; set; }
    public string MDP { get; set; }
    public string GEO { get; set; }
    public string State { get; set; }
    public decimal BillingGrossMWh { get; set; }
    public decimal MarketGrosMWh { get; set; }
    public int SettlementCase { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool LatestCase { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
    public bool Authorized { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public SettlementRunStatus SettlementStatus { get; set; }
    public string SettlementStatusText { get; set; }
}
