/*
 * Carries the data needed to create one invoice summary, with its line items in a list that starts
 * empty. An explicit cast to InvoiceSummary copies the scalar fields one to one, including
 * nullable strings and dates exactly as given. LineItems is not part of that cast.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    
    public class TaldazaInvoiceSummaryCreateDto
    {
        public int InvoiceFileId { get; set; }

        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        public string? Nmi { get; set; }

        public string? Checksum { get; set; }

        public string? InvoiceNumber { get; set; }

        public string? UniqueInvoiceNumber { get; set; }

        /// <summary>
        /// Defaults to false, so a new summary is not marked as disputed unless the caller sets it.
        /// </summary>
        public bool IsDispute { get; set; } = false;

        public DateOnly? InvoiceDate { get; set; }

        public DateOnly? DueDate { get; set; }

        public string? DistributorAbn { get; set; }

        public string? InvoiceType { get; set; }

        public int? InvoiceTaldazaStatusId { get; set; }

        public string? GstIndicator { get; set; }

        public decimal AmountExclGst { get; set; }

        public decimal GstPayable { get; set; }
        
        public decimal AmountInclGst { get; set; }

        public DateOnly? PeriodStart { get; set; }

        public DateOnly? PeriodEnd { get; set; }

        public eTaldazaInvoiceStatus InvoiceSummaryStatusId { get; set; }

        public string? ChargeStatus { get; set; }


        /// <summary>
        /// Starts as an empty list rather than null, so code can add or loop over items without a
        /// null check.
        /// </summary>
        public List<InvoiceLineItemCreateDto> LineItems { get; set; } = [];

        /// <summary>
        /// Creates a new InvoiceSummary on every call and leaves the DTO unchanged. Fields such as
        /// OrgId, DistributorCode and the remittance and dispute totals do not exist on this DTO,
        /// so the cast does not set them.
        /// </summary>
        public static explicit operator InvoiceSummary(TaldazaInvoiceSummaryCreateDto dto)
        {
            InvoiceSummary invoice = new InvoiceSummary
            {
                InvoiceFileId = dto.InvoiceFileId,
                JurisdictionId = dto.JurisdictionId,
                Nmi = dto.Nmi,
                Checksum = dto.Checksum,
                InvoiceNumber = dto.InvoiceNumber,
                InvoiceDate = dto.InvoiceDate,
                DueDate = dto.DueDate,
                DistributorAbn = dto.DistributorAbn,
                InvoiceType = dto.InvoiceType,
                InvoiceTaldazaStatusId = dto.InvoiceTaldazaStatusId,
                GstIndicator = dto.GstIndicator,
                AmountExclGst = dto.AmountExclGst,
                GstPayable = dto.GstPayable,
                AmountInclGst = dto.AmountInclGst,
                PeriodStart = dto.PeriodStart,
                PeriodEnd = dto.PeriodEnd,
                InvoiceSummaryStatusId = dto.InvoiceSummaryStatusId,
                ChargeStatus = dto.ChargeStatus,
                UniqueInvoiceNumber = dto.UniqueInvoiceNumber,
                IsDispute = dto.IsDispute
            };

            return invoice;
        }
    }
}
