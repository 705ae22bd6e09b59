/*
 * Two row shapes for comparing market-side and billing-side settlement figures by participant,
 * region, area, TNI, meter data agent, meter type and level. Both implement IViewSettlementCompare
 * and carry the same site, gross, exported, UFE and net columns. ViewSettlementGeoCompare adds the
 * contract year, week, latest-case flag, run status and authorisation flag.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewSettlementCompare : IViewSettlementCompare
{
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string Tni { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public string MeterDataAgent { get; set; } = string.Empty;
    public string MeterTypeCode { get; set; } = string.Empty;
    public int LevelNumber { get; set; }
    public int? MarketSites { get; set; }
    public int? BillingSites { get; set; }
    /// <summary>
    /// The Diff and Percentage fields are stored values. Nothing in this class recomputes them from
    /// the matching Market and Billing fields, so an edit to one side leaves them stale.
    /// </summary>
    public int? DiffSites { get; set; }
    public decimal? MarketGrossMwh { get; set; }
    public decimal? Level1GrossMwh { get; set; }
    public decimal? Level2GrossMwh { get; set; }
    /// <summary>
    /// EffMarketGrossMwh sits beside MarketGrossMwh and the two level figures, but this class does
    /// not derive it from them.
    /// </summary>
    public decimal? EffMarketGrossMwh { get; set; }
    public decimal? BillingGrossMwh { get; set; }
    public decimal? DiffGrossMwh { get; set; }
    public decimal? PercentageDiffGrossMwh { get; set; }
    public decimal? MarkerGrossCost { get; set; }
    public decimal? BillingGrossCost { get; set; }
    public decimal? DiffGrossCost { get; set; }
    public decimal? MarketExportedMwh { get; set; }
    public decimal? BillingExportedMwh { get; set; }
    public decimal? DiffExportedMwh { get; set; }
    public decimal? MarketUfeExportedMwh { get; set; }
    public decimal? BillingUfeExportedMwh { get; set; }
    public decimal? DiffUfeExportedMwh { get; set; }
    public decimal? MarketUfeCost { get; set; }
    public decimal? BillingUfeCost { get; set; }
    public decimal? DiffUfeCost { get; set; }
    public decimal? MarketNetMwh { get; set; }
    public decimal? BillingNetMwh { get; set; }
    public decimal? DiffNetMwh { get; set; }
    public decimal? PercentageDiffNetMWh { get; set; }
    public decimal? MarketNetCost { get; set; }
    public decimal? BillingNetCost { get; set; }
    public decimal? DiffNetCost { get; set; }
    public decimal? PercentageDiffNetCost { get; set; }
    /// <summary>
    /// Created is not nullable, so a row with no value reads as DateTime.MinValue.
    /// </summary>
    public DateTime Created { get; set; }
}
/// <summary>
/// This class repeats every property of ViewSettlementCompare rather than inheriting from it. A
/// column added to one class must be added to the other by hand. Int32? here is the same type as
/// int? there.
/// </summary>
public class ViewSettlementGeoCompare: IViewSettlementCompare
{
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string Tni { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public bool LatestCase { get; set; }
    /// <summary>
    /// RunStatusCode is required here, while ViewCalendarHistory allows it to be absent.
    /// </summary>
    public SettlementRunStatus  RunStatusCode { get; set; }
    public bool CheckAuthorised { get; set; }
    public string MeterDataAgent { get; set; } = string.Empty;
    public string MeterTypeCode { get; set; } = string.Empty;
    public int LevelNumber { get; set; }
    public Int32? MarketSites { get; set; }
    public Int32? BillingSites { get; set; }
    public Int32? DiffSites { get; set; }
    public decimal? MarketGrossMwh { get; set; }
    public decimal? Level1GrossMwh { get; set; }
    public decimal? Level2GrossMwh { get; set; }
    public decimal? EffMarketGrossMwh { get; set; }
    public decimal? BillingGrossMwh { get; set; }
    public decimal? DiffGrossMwh { get; set; }
    public decimal? PercentageDiffGrossMwh { get; set; }
    public decimal? MarkerGrossCost { get; set; }
    public decimal? BillingGrossCost { get; set; }
    public decimal? DiffGrossCost { get; set; }
    public decimal? MarketExportedMwh { get; set; }
    public decimal? BillingExportedMwh { get; set; }
    public decimal? DiffExportedMwh { get; set; }
    public decimal? MarketUfeExportedMwh { get; set; }
    public decimal? BillingUfeExportedMwh { get; set; }
    public decimal? DiffUfeExportedMwh { get; set; }
    public decimal? MarketUfeCost { get; set; }
    public decimal? BillingUfeCost { get; set; }
    public decimal? DiffUfeCost { get; set; }
    public decimal? MarketNetMwh { get; set; }
    public decimal? BillingNetMwh { get; set; }
    public decimal? DiffNetMwh { get; set; }
    public decimal? PercentageDiffNetMWh { get; set; }
    public decimal? MarketNetCost { get; set; }
    public decimal? BillingNetCost { get; set; }
    public decimal? DiffNetCost { get; set; }
    public decimal? PercentageDiffNetCost { get; set; }
    public DateTime Created { get; set; }
}
