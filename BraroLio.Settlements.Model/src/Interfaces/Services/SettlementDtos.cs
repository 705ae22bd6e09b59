/*
 * Holds data shapes for comparing market and billed settlement figures and for tracking settlement
 * exceptions. Comparison results form a tree: a case node holds case-level diff items and region
 * nodes, a region node holds its own items and area nodes, and each node derives its summary
 * totals from its own diff list through helper extensions. Each diff item turns a market and a
 * billed amount into a difference, a capped relative percentage and alternate-unit values.
 * Exception data leaves the entity through an explicit conversion or a query projection. It comes
 * back through a partial update whose nullable fields a validator checks before ApplyTo copies
 * them.
 */
using FluentValidation;

using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Helpers;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// Top node of a comparison tree for one settlement case and participant. Differences,
    /// NodeValue, NodeText and Children mirror the region node, so every level has the same node
    /// shape.
    /// </summary>
    public class SettlementComparisonDataDto
    {
        public int SettlementCase { get; set; }

        public string ParticipantCode { get; set; } = string.Empty;

        public string OrgCode { get; set; } = string.Empty;

        public List<SettlementDiffItemDto> CaseDifferences { get; set; } = new List<SettlementDiffItemDto>();

        public List<SettlementComparisonRegionDto> Regions { get; set; } = new List<SettlementComparisonRegionDto>();

        /// <summary>
        /// Returns the same list instance as CaseDifferences, so a change made through either name
        /// shows in both.
        /// </summary>
        public List<SettlementDiffItemDto> Differences => this.CaseDifferences;

        /// <summary>
        /// Key combines case and participant. For example, case 3 with participant X1 gives "3-X1",
        /// so one case number under two participants yields two distinct keys.
        /// </summary>
        public string NodeValue => $"{this.SettlementCase}-{this.ParticipantCode}";

        public string NodeText => $"Case {this.SettlementCase}";

        //Summary values

        public decimal Volume => this.CaseDifferences.CalcVolume();

        /// <summary>
        /// This and the other summary values are recomputed from CaseDifferences on every read, so
        /// they follow any later change to the list.
        /// </summary>
        public decimal VolumeDiff => this.CaseDifferences.CalcVolumeDiff();

        public decimal Money => this.CaseDifferences.CalcMoney();

        public decimal MoneyDIff => this.CaseDifferences.CalcMoneyDiff();

        /// <summary>
        /// A new list is built on each read, so adding to it does not add a region; add to Regions
        /// instead. Cast needs every region to implement ISettlementComparisonNode, and that is
        /// checked when ToList enumerates.
        /// </summary>
        public List<ISettlementComparisonNode> Children => this.Regions.Cast<ISettlementComparisonNode>().ToList();

    }

    /// <summary>
    /// One level below the case node: a region with its own diff items and its area nodes, exposing
    /// the same node members.
    /// </summary>
    public class SettlementGeoComparisonDataDto
    {
        public string Region { get; set; } = string.Empty;

        public List<SettlementDiffItemDto> RegionDifferences { get; set; } = new List<SettlementDiffItemDto>();

        public List<SettlementComparisonAreaDto> Areas { get; set; } = new List<SettlementComparisonAreaDto>();

        public List<SettlementDiffItemDto> Differences => this.RegionDifferences;

        /// <summary>
        /// Key is the bare region name, so two regions with the same name under one case share a
        /// key.
        /// </summary>
        public string NodeValue => this.Region;

        public string NodeText => $"Region {this.Region}";

        //Summary values

        public decimal Volume => this.RegionDifferences.CalcVolume();

        public decimal VolumeDiff => this.RegionDifferences.CalcVolumeDiff();

        public decimal Money => this.RegionDifferences.CalcMoney();

        public decimal MoneyDIff => this.RegionDifferences.CalcMoneyDiff();

        /// <summary>
        /// Rebuilt on each read like the case node's Children, so change Areas rather than this
        /// list.
        /// </summary>
        public List<ISettlementComparisonNode> Children => this.Areas.Cast<ISettlementComparisonNode>().ToList();
    }

    /// <summary>
    /// Adds no filters of its own; only the members inherited from QueryRequest apply.
    /// </summary>
    public class SettlementDiffQueryDto : QueryRequest
    {
    }

    public class SettlementDiffDataDto
    {
    }

    /// <summary>
    /// One comparison line: a market figure against a billed figure, formatted with Format and
    /// optionally rescaled by AltFactor into AltUnit.
    /// </summary>
    public class SettlementDiffItemDto
    {
        public int SortOrder { get; set; }

        public string Label { get; set; } = string.Empty;

        public string Unit { get; set; } = string.Empty;

        public ComparisonItemType ItemType { get; set; }

        /// <summary>
        /// Standard .NET numeric format: 1234.5 renders as "1,234.500", with group and decimal
        /// separators taken from the current culture.
        /// </summary>
        public string Format { get; set; } = "#,##0.000";

        /// <summary>
        /// The alt flag picks between base and alternate output, and every text method takes the
        /// same flag, so one flag switches a whole row.
        /// </summary>
        public string UnitText(bool alt) => !alt ? this.Unit : this.AltUnit;

        public decimal? Market { get; set; }

        public decimal? Billed { get; set; }

        public string AltUnit { get; set; } = string.Empty;

        /// <summary>
        /// With the default of 1 the alternate figures equal the base figures, and only the unit
        /// label changes.
        /// </summary>
        public decimal AltFactor { get; set; } = 1M;

        /// <summary>
        /// A null Market gives an empty string in both branches, because interpolating a null
        /// yields empty text.
        /// </summary>
        public string MarketText(bool alt) => !alt ? $"{this.Market?.ToString(this.Format)}" : $"{this.AltMarket?.ToString(this.Format) ?? string.Empty}";

        public string BilledText(bool alt) => !alt ? $"{this.Billed?.ToString(this.Format)}" : $"{this.AltBilled?.ToString(this.Format) ?? string.Empty}";

        /// <summary>
        /// Missing figures count as zero, so this is never null. For example, Market 10 with Billed
        /// null gives 10.
        /// </summary>
        public decimal? Diff => (this.Market ?? 0) - (this.Billed ?? 0);

        /// <summary>
        /// The two modes differ on missing input. With Market 10 and Billed null the plain text
        /// shows "10.000", but AltDiff is null, so the alt text is empty.
        /// </summary>
        public string DiffText(bool alt) => !alt ? $"{this.Diff?.ToString(this.Format)}" : $"{this.AltDiff?.ToString(this.Format) ?? string.Empty}";

        /// <summary>
        /// Relative difference against the mean of both figures, as a fraction from 0 to 1. Checks
        /// run in order. Equal figures give 0. A zero sum gives 0, so 5 against -5 returns 0 before
        /// the sign test. Differing signs give 1, and that includes one side being zero, so 0
        /// against 10 gives 1. Otherwise |m-b| is divided by |(m+b)/2|, rounded to four places and
        /// capped at 1.
        /// </summary>
        public decimal? DiffPercentage
        {
            get
            {
                int max = 1;

                decimal m = this.Market ?? 0;
                decimal b = this.Billed ?? 0;

                if (m == b)
                    return 0;

                // Besides fixing the result for opposite figures, this guard keeps the division
                // below from dividing by zero.
                if (Math.Abs(m + b) <= decimal.Zero) return 0;

                if (Math.Sign(m) != Math.Sign(b)) return decimal.One;

                // Example: 110 against 90 gives 20 / 100 = 0.2. 100 against 1 gives 99 / 50.5 =
                // 1.9604, which the cap below turns into 1.
                var percent = Math.Round(Math.Abs((m - b) / Math.Abs(((m + b) / 2))), 4);

                if (percent < decimal.Zero) return 0;

                return (percent > decimal.One) ? max : percent;
            }
        }

        /// <summary>
        /// P2 scales by 100 and keeps two decimals in the current culture's percent pattern, so 0.2
        /// shows as twenty percent.
        /// </summary>
        public string DiffPercentageText => $"{this.DiffPercentage:P2}";

        /// <summary>
        /// Unlike Diff, these keep null: a missing figure stays null after scaling.
        /// </summary>
        public decimal? AltMarket => this.Market * this.AltFactor;

        public decimal? AltBilled => this.Billed * this.AltFactor;

        /// <summary>
        /// Null whenever either figure is null, because lifted decimal subtraction propagates null.
        /// </summary>
        public decimal? AltDiff => this.AltMarket - this.AltBilled;
    }

    /// <summary>
    /// Detail view of one exception, built from the entity by an explicit cast.
    /// </summary>
    public class SettlementExceptionDataDto
    {
        /// <summary>
        /// Note and Details fall back to empty values when the entity's are null. Details is
        /// assigned by reference, so the DTO and the entity share one list. ProcessSteps is not set
        /// here and keeps its empty default.
        /// </summary>
        public static explicit operator SettlementExceptionDataDto(SettlementException v)
        {
            return new SettlementExceptionDataDto()
            {
                ExceptionId = v.ExceptionId,
                SettlementCase = v.SettlementCase,
                ParticipantId = v.ParticipantId,
                ParticipantCode = v.ParticipantCode,
                Nmi = v.Nmi,
                Note = v.Note ?? string.Empty,
                LeadExceptionId = v.LeadExceptionId,
                Status = v.Status,
                ProcessReference = v.ProcessReference,
                ExceptionType = v.ExceptionType,
                RequiredMsatsConfiguration = v.RequiredMsatsConfiguration,
                MissingMeterData = v.MissingMeterData,
                MeterDataMissmatch = v.MeterDataMissmatch,
                HasRequestedPMD = v.HasRequestedPMD,
                PmdIssuedUTC = v.PmdIssuedUTC,
                SettlementMeterDetailRequested = v.SettlementMeterDetailRequested,
                SettlementMeterDetailReceived = v.SettlementMeterDetailReceived,
                SettlementMeterDetailRequestedUTC = v.SettlementMeterDetailRequestedUTC,
                ExceptionCreatedUtc = v.ExceptionCreatedUtc,
                Details = v.Details ?? new List<SettlementExceptionDetail>()
            };
        }

        public int ExceptionId { get; set; }

        public int SettlementCase { get; set; }

        public int ParticipantId { get; set; }

        public string ParticipantCode { get; set; } = string.Empty;

        public string Nmi { get; set; } = string.Empty;

        public string Note { get; set; } = string.Empty;

        public int? LeadExceptionId { get; set; }

        public SettlementExceptionStatus Status { get; set; }

        public string ProcessReference { get; set; } = string.Empty;

        public SettlementExceptionType ExceptionType { get; set; }

        public bool RequiredMsatsConfiguration { get; set; }

        public bool MissingMeterData { get; set; }

        public bool MeterDataMissmatch { get; set; }

        public bool HasRequestedPMD { get; set; }

        public DateTime? PmdIssuedUTC { get; set; }

        public bool SettlementMeterDetailRequested { get; set; }

        public bool SettlementMeterDetailReceived { get; set; }

        public DateTime? SettlementMeterDetailRequestedUTC { get; set; }

        public List<ExceptionProcessStep> ProcessSteps { get; set; } = new List<ExceptionProcessStep>();

        public DateTime ExceptionCreatedUtc { get; set; }

        public List<SettlementExceptionDetail> Details { get; set; } = new List<SettlementExceptionDetail>();
    }

    /// <summary>
    /// List row for an exception, adding location and period fields that the detail view does not
    /// have.
    /// </summary>
    public class SettlementExceptionItemDto
    {
        public int ExceptionId { get; set; }

        public int SettlementCase { get; set; }

        public int ParticipantId { get; set; }

        public string ParticipantCode { get; set; } = string.Empty;

        public string Nmi { get; set; } = string.Empty;

        public string Note { get; set; } = string.Empty;

        public int? LeadExceptionId { get; set; }

        public SettlementExceptionStatus Status { get; set; }

        public string ProcessReference { get; set; } = string.Empty;

        public SettlementExceptionType ExceptionType { get; set; }

        public bool RequiredMsatsConfiguration { get; set; }

        public bool MissingMeterData { get; set; }

        public bool MeterDataMissmatch { get; set; }

        public bool HasRequestedPMD { get; set; }

        public DateTime? PmdIssuedUTC { get; set; }

        public bool SettlementMeterDetailRequested { get; set; }

        public bool SettlementMeterDetailReceived { get; set; }

        public DateTime? SettlementMeterDetailRequestedUTC { get; set; }

        public DateTime ExceptionCreatedUtc { get; set; }

        public string? Region { get; set; }

        public string? Area { get; set; }

        public string? Tni { get; set; }

        public int ContractYear { get; set; }

        public int WeekNo { get; set; }

        /// <summary>
        /// Composes onto the source query and stays an IQueryable, so the projection runs only when
        /// the result is enumerated. Region, Area, Tni, ContractYear and WeekNo are not set here
        /// and stay null or 0 unless a caller fills them afterwards.
        /// </summary>
        public static IQueryable<SettlementExceptionItemDto> Select(IQueryable<SettlementException> source)
        {
            return source.Select(v => new SettlementExceptionItemDto()
            {
                ExceptionId = v.ExceptionId,
                SettlementCase = v.SettlementCase,
                ParticipantId = v.ParticipantId,
                ParticipantCode = v.ParticipantCode,
                Nmi = v.Nmi,
                Note = v.Note ?? string.Empty,
                LeadExceptionId = v.LeadExceptionId,
                Status = v.Status,
                ProcessReference = v.ProcessReference,
                ExceptionType = v.ExceptionType,
                RequiredMsatsConfiguration = v.RequiredMsatsConfiguration,
                MissingMeterData = v.MissingMeterData,
                MeterDataMissmatch = v.MeterDataMissmatch,
                HasRequestedPMD = v.HasRequestedPMD,
                PmdIssuedUTC = v.PmdIssuedUTC,
                SettlementMeterDetailRequested = v.SettlementMeterDetailRequested,
                SettlementMeterDetailReceived = v.SettlementMeterDetailReceived,
                SettlementMeterDetailRequestedUTC = v.SettlementMeterDetailRequestedUTC,
                ExceptionCreatedUtc = v.ExceptionCreatedUtc,
            });
        }
    }

    /// <summary>
    /// Partial update: a null field means the entity's value is left as it is.
    /// </summary>
    public class SettlementExceptionUpdateDto
    {
        public int? ExceptionId { get; set; }

        public int? SettlementCase { get; set; }

        public int? ParticipantId { get; set; }

        public string? ParticipantCode { get; set; }

        public string? Nmi { get; set; }

        public string? Note { get; set; }

        public int? LeadExceptionId { get; set; }

        public SettlementExceptionStatus? Status { get; set; }

        public string? ProcessReference { get; set; }

        public SettlementExceptionType? ExceptionType { get; set; }

        public bool? RequiredMsatsConfiguration { get; set; }

        public bool? MissingMeterData { get; set; }

        public bool? MeterDataMissmatch { get; set; }

        public bool? HasRequestedPMD { get; set; }

        public DateTime? PmdIssuedUTC { get; set; }

        public bool? SettlementMeterDetailRequested { get; set; }

        public bool? SettlementMeterDetailReceived { get; set; }

        public DateTime? SettlementMeterDetailRequestedUTC { get; set; }

        public DateTime? ExceptionCreatedUtc { get; set; }

        /// <summary>
        /// Each supplied field overwrites the entity. Because null means unchanged, this cannot
        /// reset a nullable entity field such as LeadExceptionId or PmdIssuedUTC back to null.
        /// Nothing is checked here, so run the validator first.
        /// </summary>
        public void ApplyTo(SettlementException entity)
        {
            if (this.ExceptionId.HasValue)
            {
                entity.ExceptionId = this.ExceptionId.Value;
            }

            if (this.SettlementCase.HasValue)
            {
                entity.SettlementCase = this.SettlementCase.Value;
            }

            if (this.ParticipantId.HasValue)
            {
                entity.ParticipantId = this.ParticipantId.Value;
            }

            if (this.ParticipantCode is not null)
            {
                entity.ParticipantCode = this.ParticipantCode;
            }

            if (this.Nmi is not null)
            {
                entity.Nmi = this.Nmi;
            }

            if (this.Note is not null)
            {
                entity.Note = this.Note;
            }

            if (this.LeadExceptionId.HasValue)
            {
                entity.LeadExceptionId = this.LeadExceptionId.Value;
            }

            if (this.Status.HasValue)
            {
                entity.Status = this.Status.Value;
            }

            if (this.ProcessReference is not null)
            {
                entity.ProcessReference = this.ProcessReference;
            }

            if (this.ExceptionType.HasValue)
            {
                entity.ExceptionType = this.ExceptionType.Value;
            }

            if (this.HasRequestedPMD.HasValue)
            {
                entity.HasRequestedPMD = this.HasRequestedPMD.Value;
            }

            if (this.PmdIssuedUTC.HasValue)
            {
                entity.PmdIssuedUTC = this.PmdIssuedUTC.Value;
            }

            if (this.SettlementMeterDetailRequested.HasValue)
            {
                entity.SettlementMeterDetailRequested = this.SettlementMeterDetailRequested.Value;
            }

            if (this.SettlementMeterDetailReceived.HasValue)
            {
                entity.SettlementMeterDetailReceived = this.SettlementMeterDetailReceived.Value;
            }

            if (this.SettlementMeterDetailRequestedUTC.HasValue)
            {
                entity.SettlementMeterDetailRequestedUTC = this.SettlementMeterDetailRequestedUTC.Value;
            }

            if (this.ExceptionCreatedUtc.HasValue)
            {
                entity.ExceptionCreatedUtc = this.ExceptionCreatedUtc.Value;
            }
        }
    }

    /// <summary>
    /// Each rule runs only when its field is supplied, in line with ApplyTo treating null as skip.
    /// </summary>
    public class SettlementExceptionUpdateDtoValidator : AbstractValidator<SettlementExceptionUpdateDto>
    {
        public SettlementExceptionUpdateDtoValidator()
        {
            // The upper bound always holds for an int, so in effect the value must be zero or
            // more.
            RuleFor(x => x.ExceptionId).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue)
            .When(x => x.ExceptionId.HasValue);
            RuleFor(x => x.SettlementCase).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue)
            .When(x => x.SettlementCase.HasValue);
            RuleFor(x => x.ParticipantId).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue)
            .When(x => x.ParticipantId.HasValue);
            RuleFor(x => x.ParticipantCode).NotEmpty().MaximumLength(255)
            .When(x => x.ParticipantCode is not null);
            RuleFor(x => x.Nmi).NotEmpty().MaximumLength(255)
            .When(x => x.Nmi is not null);
            // NotEmpty rejects empty or whitespace text, so a supplied Note must have content and
            // cannot be blanked through this update.
            RuleFor(x => x.Note).NotEmpty().MaximumLength(255)
            .When(x => x.Note is not null);
            // IsInEnum rejects numbers that match no declared member, such as a status cast from
            // an out-of-range integer.
            RuleFor(x => x.Status).IsInEnum()
            .When(x => x.Status.HasValue);
            RuleFor(x => x.ProcessReference).NotEmpty().MaximumLength(255)
            .When(x => x.ProcessReference is not null);
            RuleFor(x => x.ExceptionType).IsInEnum()
            .When(x => x.ExceptionType.HasValue);
            // Any supplied time within DateTime's range passes, so a past creation time is
            // accepted.
            RuleFor(x => x.ExceptionCreatedUtc).GreaterThanOrEqualTo(DateTime.MinValue).LessThanOrEqualTo(DateTime.MaxValue)
            .When(x => x.ExceptionCreatedUtc.HasValue);
        }
    }

    /// <summary>
    /// Filters shared by the list validator and the download validator below. ParticipantCode
    /// defaults to empty rather than null.
    /// </summary>
    public class SettlementExceptionQueryDto : QueryRequest
    {
        public string ParticipantCode { get; set; } = string.Empty;

        public string? Nmi { get; set; }

        public int? CaseId { get; set; }

        public int? ContractYear { get; set; }

        public int? WeekNo { get; set; }

        public int? SettlementCase { get; set; }

        public string? Region { get; set; }

        public string? Area { get; set; }

        public string? Tni { get; set; }
    }

    /// <summary>
    /// All rules come from QueryRequestValidator; this subclass only binds it to the exception
    /// query type.
    /// </summary>
    public class SettlementExceptionQueryRequestValidator : QueryRequestValidator<SettlementExceptionQueryDto>
    {
        public SettlementExceptionQueryRequestValidator() : base()
        {

        }
    }

    /// <summary>
    /// Checks the same query type against the download base rules, so list and download requests
    /// can be validated differently.
    /// </summary>
    public class SettlementExceptionDownLoadQueryValidator : DownloadQueryRequestValidator<SettlementExceptionQueryDto>
    {
        public SettlementExceptionDownLoadQueryValidator() : base()
        {

        }
    }

    public class SiteDataComparisonQueryDto : QueryRequest
    {
        public int SettlementCase { get; set; }
    }
    
    public class SettlementSiteQueryDto : QueryRequest
    {
        /// <summary>
        /// Defaults to the current year on the local clock, read when each instance is created.
        /// </summary>
        public int ContractYear { get; set; } = DateTime.Now.Year;

        public string? Site { get; set; }

        public string? MeterTypeCode { get; set; }
        public string? ParticipantCode { get; set; }

        public string? Region { get; set; }

        public string? Area { get; set; }

        public string? Tni { get; set; }

        public int? SettlementCase { get; set; }
        
        public int? WeekNo { get; set;}

        public string? Mdp { get; set; }

        public string? State { get; set; }
    }
    
    public class SettlementSiteDetailQueryDto : QueryRequest
    {
        /// <summary>
        /// The case is text here, while the other query types hold it as an int.
        /// </summary>
        public string? SettlementCase { get; set; }

        public SettlementRunStatus? SettlementStatus { get; set; }

        public int? ContractYear { get; set; }

        public int? WeekNo { get; set; }

        public bool? BillingMeterDataProcessed { get; set; }

        public bool? LatestCase { get; set; }

        public string? ParticipantCode { get; set; }
    }
}
