/*
 * Row shape for comparing billed and market settlement figures by area, region, TNI, meter type
 * and level. Most measures come as a Billing, Market and Diff trio, plus percentage diffs for
 * gross MWh, net cost and net MWh. Nearly all figures are nullable, so a missing side stays null
 * rather than zero. The interface only stores values and computes none of the differences.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public interface IViewSettlementCompare
{
    string Area { get; set; }
    decimal? BillingExportedMwh { get; set; }
    decimal? BillingGrossCost { get; set; }
    decimal? BillingGrossMwh { get; set; }
    decimal? BillingNetCost { get; set; }
    decimal? BillingNetMwh { get; set; }
    int? BillingSites { get; set; }
    decimal? BillingUfeCost { get; set; }
    decimal? BillingUfeExportedMwh { get; set; }
    DateTime Created { get; set; }
    decimal? DiffExportedMwh { get; set; }
    decimal? DiffGrossCost { get; set; }
    decimal? DiffGrossMwh { get; set; }
    decimal? DiffNetCost { get; set; }
    decimal? DiffNetMwh { get; set; }
    int? DiffSites { get; set; }
    decimal? DiffUfeCost { get; set; }
    decimal? DiffUfeExportedMwh { get; set; }
    /// <summary>
    /// EffMarketGrossMwh, Level1GrossMwh and Level2GrossMwh have no Billing or Diff counterpart,
    /// unlike the trios above.
    /// </summary>
    decimal? EffMarketGrossMwh { get; set; }
    decimal? Level1GrossMwh { get; set; }
    decimal? Level2GrossMwh { get; set; }
    /// <summary>
    /// LevelNumber, SettlementCase and Created are non-nullable, so every row has them.
    /// </summary>
    int LevelNumber { get; set; }
    decimal? MarkerGrossCost { get; set; }
    decimal? MarketExportedMwh { get; set; }
    decimal? MarketGrossMwh { get; set; }
    decimal? MarketNetCost { get; set; }
    decimal? MarketNetMwh { get; set; }
    int? MarketSites { get; set; }
    decimal? MarketUfeCost { get; set; }
    decimal? MarketUfeExportedMwh { get; set; }
    string MeterDataAgent { get; set; }
    string MeterTypeCode { get; set; }
    string OrgCode { get; set; }
    string ParticipantCode { get; set; }
    decimal? PercentageDiffGrossMwh { get; set; }
    decimal? PercentageDiffNetCost { get; set; }
    decimal? PercentageDiffNetMWh { get; set; }
    string Region { get; set; }
    int SettlementCase { get; set; }
    string Tni { get; set; }
}
