/*
 * Carries per-site settlement figures between the service layer and its callers.
 * SettlementSiteItemDto is the flat list row, SettlementSiteDataDto is the detail view for one
 * site, and SiteCaseDetails is one settlement case row inside that view's paged CaseDetails. Each
 * type derives its differences from its two gross kWh values instead of storing them, so the
 * differences always match those values.
 */
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementSiteDataDto
{
    /// <summary>
    /// Starts as an empty result rather than null, so a consumer can read it before any cases are
    /// loaded.
    /// </summary>
    public QueryResult<SiteCaseDetails> CaseDetails { get; set; } = new QueryResult<SiteCaseDetails>();
    public string? ParticipantCode { get; set; }
    public string? Region { get; set; }
    public string? Area { get; set; }
    public string? Tni { get; set; }
    public string? Site { get; set; }
    public string? MeterTypeCode { get; set; }
    public string? Mdp { get; set; }
    public string? State { get; set; }
    public decimal BillingGrosskWh { get; set; }
    public decimal MarketGroskWh { get; set; }
    /// <summary>
    /// Positive when billing exceeds market: billing 120.5 and market 100 give 20.5. Swapped, they
    /// give -20.5, and AbsDiffKwh gives 20.5.
    /// </summary>
    public decimal DiffKwh => BillingGrosskWh - MarketGroskWh;
    public decimal AbsDiffKwh => Math.Abs(BillingGrosskWh - MarketGroskWh);
    public int CurrentCase { get; set; }
    public int WeekNo { get; set; }
    public int ContractYear { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// Derived, not stored: it is six days after StartDate, so the start and end days together
    /// cover seven days.
    /// </summary>
    public DateTime EndDate => StartDate.AddDays(6);
    public List<CaseItemDto> CaseHistory { get; set; } = [];
    public string VersionText { get; set; } = string.Empty;
}

public class SettlementSiteItemDto
{
    public string? ParticipantCode { get; set; }
    public string? Region { get; set; }
    public string? Area { get; set; }
    public string? Tni { get; set; }
    /// <summary>
    /// Year and week are strings here, while the detail types hold them as int.
    /// </summary>
    public string? ContractYear { get; set; }
    public string? Weekno { get; set; }
    public string? Site { get; set; }
    public string? MeterTypeCode { get; set; }
    public string? Mdp { get; set; }
    public string? State { get; set; }
    public decimal BillingGrosskWh { get; set; }
    public decimal MarketGroskWh { get; set; }
    public decimal DiffKwh => BillingGrosskWh - MarketGroskWh;
    public decimal AbsDiffKwh => Math.Abs(BillingGrosskWh - MarketGroskWh);
}

public class SiteCaseDetails
{
    public string? Site { get; set; }
    public int SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public string? SettlementStatusText { get; set; }
    public decimal BillingGrosskWh { get; set; }
    public decimal MarketGroskWh { get; set; }
    public decimal DiffKwh => BillingGrosskWh - MarketGroskWh;
    public bool CheckMeterDataLoaded { get; set; }
    public decimal AbsDiffKwh => Math.Abs(BillingGrosskWh - MarketGroskWh);
    public DateTime StartDate { get; set; }
    /// <summary>
    /// Set independently here, unlike the DTOs that compute their end from StartDate.
    /// </summary>
    public DateTime EndDate { get; set; }
    public bool LatestCase { get; set; }
    public bool Authorized { get; set; }
    /// <summary>
    /// Nullable but initialised to None, so it is null only when a caller sets it that way.
    /// </summary>
    public SettlementRunStatus? SettlementStatus { get; set; } = SettlementRunStatus.None;
}
