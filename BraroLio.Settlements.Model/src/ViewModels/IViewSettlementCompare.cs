/*
 * Describes one row comparing billing with market figures for a settlement case, grouped by org,
 * participant, region, area, TNI, meter type and meter data agent. Cost and MWh values come in
 * parallel Billing, Market and Diff sets plus percentage differences, and all of them are
 * nullable, so a missing figure reads as null rather than zero.
 */
namespace BraroLio.Settlements.Model.ViewModels;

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
    decimal? EffMarketGrossMwh { get; set; }
    decimal? Level1GrossMwh { get; set; }
    decimal? Level2GrossMwh { get; set; }
    /// <summary>
    /// LevelNumber, SettlementCase and Created are the only value-type members that are not
    /// nullable, so every row carries them.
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
