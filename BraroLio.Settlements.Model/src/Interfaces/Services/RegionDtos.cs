/*
 * Defines region transfer shapes: a single-record view that embeds a result set of settlement case
 * rows, list rows that carry MWh totals, a partial update, and two filter types. The Diff and
 * AbsDiff figures are computed from the billing and market totals each time they are read, so they
 * are never stored or assigned. Select fills only the region's identity fields. Any MWh totals or
 * participant code must be set by whoever builds the rows.
 */
using System;
using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class RegionDataDto
    {
        public static explicit operator RegionDataDto(Region v) => new()
        {
            RegionCode = v.RegionCode,
            State = v.State,
            Geo = v.Geo,
        };

        public string RegionCode { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;
        /// <summary>
        /// The initialiser makes this non-null by default. The explicit cast does not set it, so a
        /// cast result holds an empty QueryResult until a caller assigns case details.
        /// </summary>
        public QueryResult<RegionCaseDetails> CaseDetails { get; set; } = new QueryResult<RegionCaseDetails>();
    }

    public class RegionCaseDetails
    {
        public int SettlementCase { get; set; }
        public int ContractYear { get; set; }
        public int Weekno { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool LatestCase { get; set; }
        public bool CheckMeterDataLoaded { get; set; }
        public bool Authorized { get; set; }
        public Model.Enums.SettlementRunStatus SettlementStatus { get; set; }
        public string? SettlementStatusText { get; set; }
        public decimal BillingGrossMWh { get; set; }
        public decimal MarketGrosMWh { get; set; }
        /// <summary>
        /// With BillingGrossMWh 100 and MarketGrosMWh 110, DiffMwh is -10 and AbsDiffMwh is 10. The
        /// sign shows which side is larger, and the absolute value gives its size.
        /// </summary>
        public decimal DiffMwh => BillingGrossMWh -  MarketGrosMWh;
        public decimal AbsDiffMwh => Math.Abs(BillingGrossMWh -  MarketGrosMWh);
    }

    public class RegionItemDto
    {
        public string State { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;
        public string RegionCode { get; set; } = string.Empty;
        public decimal BillingGrossMWh { get; set; }
        public decimal MarketGrosMWh { get; set; }
        public decimal DiffMwh => BillingGrossMWh -  MarketGrosMWh;
        public decimal AbsDiffMwh => Math.Abs(BillingGrossMWh -  MarketGrosMWh);
        public string ParticipantCode { get; set; } = string.Empty;

        /// <summary>
        /// Only RegionCode, State and Geo come from the entity. BillingGrossMWh and MarketGrosMWh
        /// stay 0, so DiffMwh and AbsDiffMwh read 0, and ParticipantCode stays "", until a caller
        /// fills them.
        /// </summary>
        public static IQueryable<RegionItemDto> Select(IQueryable<Region> source)
        {
            return source.Select(v => new RegionItemDto
            {
                RegionCode = v.RegionCode,
                State = v.State,
                Geo = v.Geo,
            });
        }
    }

    public class RegionUpdateDto
    {
        public string? RegionCode { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }

        /// <summary>
        /// Skips null fields, so a partial update changes only the values it supplies.
        /// </summary>
        public void ApplyTo(Region entity)
        {
            if (RegionCode != null) entity.RegionCode = RegionCode;
            if (State != null) entity.State = State;
            if (Geo != null) entity.Geo = Geo;
        }
    }

    public class RegionUpdateDtoValidator : AbstractValidator<RegionUpdateDto>
    {
        public RegionUpdateDtoValidator()
        {
            // Null fields pass. A supplied value must be non-blank and no longer than 255
            // characters.
            RuleFor(x => x.RegionCode).NotEmpty().MaximumLength(255).When(x => x.RegionCode is not null);
            RuleFor(x => x.State).NotEmpty().MaximumLength(255).When(x => x.State is not null);
            RuleFor(x => x.Geo).NotEmpty().MaximumLength(255).When(x => x.Geo is not null);
        }
    }

    /// <summary>
    /// Case-level filter for a region's settlement cases. Every field is nullable, unlike the
    /// non-null values in RegionCaseDetails.
    /// </summary>
    public class RegionCaseDetailQueryDto : QueryRequest
    {
        public int? ContractYear { get; set; }
        public int? WeekNo { get; set; }
        public string? SettlementCase { get; set; }
        public bool? LatestCase { get; set; }
        public bool? BillingMeterDataProcessed { get; set; }
        public Model.Enums.SettlementRunStatus? SettlementStatus { get; set; }
    }

    public class RegionQueryDto : QueryRequest
    {
        public int? ContractYear { get; set; }
        /// <summary>
        /// Unlike the other filter fields, this one is non-nullable and defaults to an empty string
        /// rather than null.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;
        public string? ParticipantCode { get; set; }
        public string? Mdp { get; set; }
        public string? RegionCode { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }
    }

    public class RegionQueryRequestValidator : QueryRequestValidator<RegionQueryDto>
    {
        public RegionQueryRequestValidator()
        {}
    }

    public class RegionDownLoadQueryValidator : DownloadQueryRequestValidator<RegionQueryDto>
    {
        public RegionDownLoadQueryValidator()
        { }
    }
}
