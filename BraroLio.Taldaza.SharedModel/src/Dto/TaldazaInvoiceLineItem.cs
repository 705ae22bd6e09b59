/*
 * Shapes invoice line items for output. A base class holds the flattened line fields, and two
 * explicit casts from the InvoiceLineItem entity fill it; one also converts every dispute detail
 * into a DisputeDetailItemDto list. Both casts reach through the Invoice, InvoiceFile, Distributor
 * and Uom navigations with null-conditional access and substitute empty strings when a link is
 * null. Both derive their dispute fields by enumerating the line's DisputeDetails directly, so
 * that collection must be non-null or LINQ throws. A grouped subclass records the ids of merged
 * rows, and a review request names a single line.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class TaldazaInvoiceLineItemBase
    {
        public int InvoiceLineId { get; set; }

        public int OrgId { get; set; }

        public int InvoiceId { get; set; }
        public bool IsDisputed { get; set; }

        /// <summary>
        /// Neither cast assigns this, so it stays 0 on rows built from the entity.
        /// </summary>
        public int DisputeDetailId { get; set; }

        public string Distributor { get; set; }

        public string InvoiceNumber { get; set; }
        public string Nmi { get; set; }

        public string LineIdentifier { get; set; }

        public int RecordTypeId { get; set; }

        public string? OldInvoiceNumber { get; set; }

        public string? OldInvoiceLineIdentifier { get; set; }

        public string? OverdueInvoiceNumber { get; set; }

        public DateOnly? OverdueInvoiceDate { get; set; }

        public DateOnly? TransactionDate { get; set; }

        public string? AdjustmentIndicator { get; set; }

        public string? AdjustmentReason { get; set; }

        public string? NetworkServiceOrderRef { get; set; }

        public string? RetailerServiceOrderRef { get; set; }

        public int? CompletionCode { get; set; }

        public int? AfterHoursInd { get; set; }

        public string? NetworkRateCode { get; set; }

        public string? MeterSerialNumber { get; set; }

        public string? TariffCode { get; set; }

        public decimal? StepNumber { get; set; }

        public int? TouClassId { get; set; }
        /// <summary>
        /// Neither cast sets this; only TouClassId is copied, so the description stays empty after
        /// mapping.
        /// </summary>
        public string TouDescription { get; set; } = string.Empty;

        public int? TariffComponentId { get; set; }

        public DateOnly? ChargeDate { get; set; }

        public DateOnly? PeriodStart { get; set; }

        public DateOnly? PeriodEnd { get; set; }

        public int? ChargeTypeId { get; set; }

        public string? ReadType { get; set; }

        public string? Description { get; set; }

        public decimal PrincipalAmount { get; set; }

        public decimal Quantity { get; set; }

        public int UomId { get; set; }
        /// <summary>
        /// The casts fill this from the Uom navigation's Description, or leave it empty when Uom is
        /// null.
        /// </summary>
        public string Uom { get; set; } = string.Empty;

        public decimal Rate { get; set; }

        public decimal AmountExclGst { get; set; }

        public decimal GstAmount { get; set; }

        public decimal AmountInclGst { get; set; }

        public string? GstIndicator { get; set; }

        /// <summary>
        /// Null when the line has no dispute details, because FirstOrDefault on an empty sequence
        /// yields null here.
        /// </summary>
        public eDisputeDetailStatus? DisputeStatus { get; set; }

        /// <summary>
        /// Empty when the line has no dispute details; otherwise it is the reason code of the same
        /// detail that supplies DisputeStatus.
        /// </summary>
        public string DisputeCode { get; set; } = string.Empty;
    }

    public class TaldazaInvoiceLineItemDto : TaldazaInvoiceLineItemBase
    {
        /// <summary>
        /// Holds one entry per entity detail, including rejected and cancelled ones, unlike
        /// IsDisputed, which ignores those.
        /// </summary>
        public List<DisputeDetailItemDto> DisputeDetails { get; set; } = new List<DisputeDetailItemDto>();
        /// <summary>
        /// IsDisputed is true only if some detail's status is neither REJECTED nor CANCELLED. For
        /// example, details [REJECTED, CANCELLED] give false, while [REJECTED, any other status]
        /// gives true. DisputeCode and DisputeStatus both come from the first detail after ordering
        /// by the enum's underlying value. Because OrderBy is stable, both calls pick the same
        /// detail. That detail can be REJECTED, so DisputeStatus may show a rejected status while
        /// IsDisputed is false. InvoiceNumber, Nmi and Distributor become empty when any navigation
        /// in their chain is null.
        /// </summary>
        public static explicit operator TaldazaInvoiceLineItemDto(InvoiceLineItem v)
        {
            return new TaldazaInvoiceLineItemDto()
            {
                InvoiceLineId = v.InvoiceLineId,
                OrgId = v.OrgId,
                InvoiceId = v.InvoiceId,
                LineIdentifier = v.LineIdentifier,
                RecordTypeId = v.RecordTypeId,
                OldInvoiceNumber = v.OldInvoiceNumber,
                OldInvoiceLineIdentifier = v.OldInvoiceLineIdentifier,
                OverdueInvoiceNumber = v.OverdueInvoiceNumber,
                OverdueInvoiceDate = v.OverdueInvoiceDate,
                TransactionDate = v.TransactionDate,
                AdjustmentIndicator = v.AdjustmentIndicator,
                AdjustmentReason = v.AdjustmentReason,
                NetworkServiceOrderRef = v.NetworkServiceOrderRef,
                RetailerServiceOrderRef = v.RetailerServiceOrderRef,
                CompletionCode = v.CompletionCode,
                AfterHoursInd = v.AfterHoursInd,
                NetworkRateCode = v.NetworkRateCode,
                TariffCode = v.TariffCode,
                StepNumber = v.StepNumber,
                TouClassId = v.TouClassId,
                TariffComponentId = v.TariffComponentId,
                ChargeDate = v.ChargeDate,
                PeriodStart = v.PeriodStart,
                PeriodEnd = v.PeriodEnd,
                ChargeTypeId = v.ChargeTypeId,
                ReadType = v.ReadType,
                Description = v.Description,
                PrincipalAmount = v.PrincipalAmount,
                Quantity = v.Quantity,
                UomId = v.UomId,
                Rate = v.Rate,
                MeterSerialNumber = v.MeterSerialNumber,
                AmountExclGst = v.AmountExclGst,
                GstAmount = v.GstAmount,
                AmountInclGst = v.AmountInclGst,
                GstIndicator = v.GstIndicator,
                InvoiceNumber = v.Invoice?.InvoiceNumber ?? string.Empty,
                Distributor = v.Invoice?.InvoiceFile?.Distributor?.DistributorCode ?? string.Empty,
                IsDisputed = v.DisputeDetails.Any(x => x.StatusCode != eDisputeDetailStatus.REJECTED
                && x.StatusCode != eDisputeDetailStatus.CANCELLED),
                Uom = v.Uom?.Description ?? string.Empty,
                Nmi = v.Invoice?.Nmi ?? string.Empty,
                DisputeDetails = v.DisputeDetails.Select(d => (DisputeDetailItemDto)d).ToList(),
                DisputeCode = v.DisputeDetails.OrderBy(x => x.StatusCode).FirstOrDefault()?.ReasonCode ?? string.Empty,
                DisputeStatus = v.DisputeDetails.OrderBy(x => x.StatusCode).FirstOrDefault()?.StatusCode
            };
        }
    }
    /// <summary>
    /// Represents several line items merged into one row. GroupedTaldazaLineIds holds the ids that
    /// were combined.
    /// </summary>
    public class TaldazaInvoiceLineItemGroupedDto : TaldazaInvoiceLineItemDto
    {
        public int GroupId { get; set; }
        public List<int> GroupedTaldazaLineIds { get; set; } = new List<int>();
    }

    public class TaldazaInvoiceLineItemUpdateDto
    {
    }
    /// <summary>
    /// Has the same mapping as TaldazaInvoiceLineItemDto but leaves out the per-detail list, giving a
    /// lighter row.
    /// </summary>
    public class TaldazaInvoiceLineItemItemDto : TaldazaInvoiceLineItemBase
    {
        /// <summary>
        /// The two casts repeat the same field list, so a field added to the base must be mapped in
        /// both places to appear in either. DisputeDetails is still enumerated here to compute
        /// IsDisputed, DisputeCode and DisputeStatus, so it must be non-null.
        /// </summary>
        public static explicit operator TaldazaInvoiceLineItemItemDto(InvoiceLineItem v)
        {
            return new TaldazaInvoiceLineItemItemDto()
            {
                InvoiceLineId = v.InvoiceLineId,
                OrgId = v.OrgId,
                InvoiceId = v.InvoiceId,
                LineIdentifier = v.LineIdentifier,
                RecordTypeId = v.RecordTypeId,
                OldInvoiceNumber = v.OldInvoiceNumber,
                OldInvoiceLineIdentifier = v.OldInvoiceLineIdentifier,
                OverdueInvoiceNumber = v.OverdueInvoiceNumber,
                OverdueInvoiceDate = v.OverdueInvoiceDate,
                TransactionDate = v.TransactionDate,
                AdjustmentIndicator = v.AdjustmentIndicator,
                AdjustmentReason = v.AdjustmentReason,
                NetworkServiceOrderRef = v.NetworkServiceOrderRef,
                RetailerServiceOrderRef = v.RetailerServiceOrderRef,
                CompletionCode = v.CompletionCode,
                AfterHoursInd = v.AfterHoursInd,
                NetworkRateCode = v.NetworkRateCode,
                TariffCode = v.TariffCode,
                StepNumber = v.StepNumber,
                TouClassId = v.TouClassId,
                TariffComponentId = v.TariffComponentId,
                ChargeDate = v.ChargeDate,
                PeriodStart = v.PeriodStart,
                PeriodEnd = v.PeriodEnd,
                ChargeTypeId = v.ChargeTypeId,
                ReadType = v.ReadType,
                Description = v.Description,
                PrincipalAmount = v.PrincipalAmount,
                Quantity = v.Quantity,
                UomId = v.UomId,
                Rate = v.Rate,
                MeterSerialNumber = v.MeterSerialNumber,
                AmountExclGst = v.AmountExclGst,
                GstAmount = v.GstAmount,
                AmountInclGst = v.AmountInclGst,
                GstIndicator = v.GstIndicator,
                InvoiceNumber = v.Invoice?.InvoiceNumber ?? string.Empty,
                Distributor = v.Invoice?.InvoiceFile?.Distributor?.DistributorCode ?? string.Empty,
                IsDisputed = v.DisputeDetails.Any(x => x.StatusCode != eDisputeDetailStatus.REJECTED
                && x.StatusCode != eDisputeDetailStatus.CANCELLED),
                Uom = v.Uom?.Description ?? string.Empty,
                Nmi = v.Invoice?.Nmi ?? string.Empty,
                DisputeCode = v.DisputeDetails.OrderBy(x => x.StatusCode).FirstOrDefault()?.ReasonCode ?? string.Empty,
                DisputeStatus = v.DisputeDetails.OrderBy(x => x.StatusCode).FirstOrDefault()?.StatusCode
            };
        }
    }

    /// <summary>
    /// All three identifiers are nullable, and nothing in this class requires any of them to be
    /// set.
    /// </summary>
    public class TaldazaInvoiceReviewRequest
    {
        public string? InvoiceNumber { get; set; }

        public string? LineIdentifier { get; set; }

        public int? InvoiceLineId { get; set; }
    }
}
