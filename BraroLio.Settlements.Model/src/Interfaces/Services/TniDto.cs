/*
 * Shapes Tni data for the settlements service. TniItemDto is a list row with billing and market
 * MWh totals. TniDataDto describes one Tni with a paged set of TniCaseDetails rows. The two query
 * DTOs carry the filters for the Tni list and for its case rows. The update DTO and all three
 * validators declare no members or rules of their own.
 */
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class TniCaseDetails
{
    public int SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int Weekno { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool LatestCase { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
    public bool Authorized { get; set; }
    public SettlementRunStatus SettlementStatus { get; set; }
    public string? SettlementStatusText { get; set; }
    public decimal BillingGrossMWh { get; set; }
    public decimal MarketGrosMWh { get; set; }
    /// <summary>
    /// Subtracts MarketGrosMWh from BillingGrossMWh, so the result is in the same unit as those two
    /// values. For example, 10.5 and 12 give -1.5, and AbsDiffKwh gives 1.5.
    /// </summary>
    public decimal DiffKwh => BillingGrossMWh - MarketGrosMWh;
    public decimal AbsDiffKwh => Math.Abs(BillingGrossMWh - MarketGrosMWh);
}

public class TniDataDto
{
    public string Region { get; set; }= string.Empty;
    public string Area { get; set; }= string.Empty;
    public string Tni { get; set; }= string.Empty;
    public string TniDescription { get; set; }= string.Empty;
    public string Geo { get; set; }= string.Empty;
    /// <summary>
    /// Defaults to an empty result, so a newly constructed DTO does not expose a null case list.
    /// </summary>
    public QueryResult<TniCaseDetails> CaseDetails { get; set; }= new QueryResult<TniCaseDetails>();
}

public class TniItemDto
{
    public string Tni { get; set; }= string.Empty;
    public string Geo { get; set; }= string.Empty;
    public decimal BillingGrossMWh { get; set; }
    public decimal MarketGrosMWh { get; set; }
    /// <summary>
    /// Uses the same subtraction as the case rows: billing 50 and market 48 give 2, and the reverse
    /// gives -2 with an absolute value of 2.
    /// </summary>
    public decimal DiffMWh => BillingGrossMWh - MarketGrosMWh;
    public decimal AbsDiffMWh => Math.Abs(BillingGrossMWh - MarketGrosMWh);
    public string AreaCode { get; set; }= string.Empty;
    public string RegionCode { get; set; }= string.Empty;
    public string ParticipantCode { get; set; }= string.Empty;
}

public class TniUpdateDto
{
}

public class TniUpdateDtoValidator : AbstractValidator<TniUpdateDto>
{
    public TniUpdateDtoValidator()
    {
    }
}

public class TniCaseDetailQueryDto : QueryRequest
{
    public int? ContractYear { get; set; }
    public bool? LatestCase { get; set; }
    public int? Weekno { get; set; }
    /// <summary>
    /// Filters by case as a string, while TniCaseDetails.SettlementCase is an int.
    /// </summary>
    public string? SettlementCase { get; set; }
    public bool? BillingMeterDataProcessed { get; set; }
    public SettlementRunStatus? SettlementStatus { get; set; } 
}
public class TniQueryDto : QueryRequest
{
    public string? Tni { get; set; }
    /// <summary>
    /// The only filter here that is not nullable. It defaults to an empty string.
    /// </summary>
    public string OrgCode { get; set; } = string.Empty;
    public string? ParticipantCode { get; set; }
    public string? Region { get; set; }
    public string? Area { get; set; }
    public string? State { get; set; }
    public string? Geo { get; set; }
}

/// <summary>
/// Adds no rules, so a TniQueryDto gets only the checks that QueryRequestValidator itself makes.
/// </summary>
public class TniQueryRequestValidator : QueryRequestValidator<TniQueryDto>
{
    public TniQueryRequestValidator()
    {
    }
}

public class TniDownLoadQueryValidator : DownloadQueryRequestValidator<TniQueryDto>
{
    public TniDownLoadQueryValidator()
    {
    }
}
