/*
 * Converts a stored invoice summary into its detail view. Scalar fields are copied one to one, and
 * the invoice file goes through its own cast. Remittance details are mapped inline, while the
 * distributor code and line items are filled in after the initializer. Related invoices, related
 * files and checklist items are left empty for the caller to set. The outstanding amount on the
 * result is then derived from the copied totals.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    /// <summary>
    /// Detail view of one invoice summary, with its file, line items, payments and related data.
    /// </summary>
    public class InvoiceSummaryDataDto : InvoiceSummaryBaseDto
    {
        /// <summary>
        /// Identifies the stored summary. It lives only on this detail type, not on the shared
        /// base.
        /// </summary>
        public int InvoiceSummaryId { get; set; }

        /// <summary>
        /// Builds the detail view from a stored summary and its loaded navigations. Any collection
        /// that was not loaded maps to an empty list.
        /// </summary>
        public static explicit operator InvoiceSummaryDataDto(InvoiceSummary v)
        {
            // DistributorCode is not copied from the summary itself, so it stays empty unless an
            // invoice file is present. In each remittance detail, a missing RemittanceFile gives a
            // file id of 0. Invoice and Distributor are read without null checks, so they must be
            // loaded for every detail. ToList runs the mapping at once, inside the cast.
            InvoiceSummaryDataDto dto = new InvoiceSummaryDataDto
            {
                InvoiceSummaryId = v.InvoiceSummaryId,
                DisputeCheckStatus = v.DisputeCheckStatus,
                DisputeCheckCompletedAtUtc = v.DisputeCheckCompletedAtUtc,
                OrgId = v.OrgId,


                InvoiceFileId = v.InvoiceFileId,
                JurisdictionId = v.JurisdictionId,
                Nmi = v.Nmi,
                Checksum = v.Checksum,
                InvoiceNumber = v.InvoiceNumber,
                UniqueInvoiceNumber = v.UniqueInvoiceNumber,
                InvoiceDate = v.InvoiceDate,
                DueDate = v.DueDate,
                DistributorAbn = v.DistributorAbn,
                InvoiceType = v.InvoiceType,
                InvoiceTaldazaStatusId = v.InvoiceTaldazaStatusId,
                GstIndicator = v.GstIndicator,
                AmountExclGst = v.AmountExclGst,
                GstPayable = v.GstPayable,
                AmountInclGst = v.AmountInclGst,
                IsDispute = v.IsDispute,
                PeriodStart = v.PeriodStart,
                PeriodEnd = v.PeriodEnd,
                InvoiceSummaryStatusId = v.InvoiceSummaryStatusId ?? default,
                ChargeStatus = v.ChargeStatus,
                IsCredit = v.IsCredit,
                RemittanceAmountExclGst = v.RemittanceAmountExclGst,
                RemittanceAmountGst = v.RemittanceAmountGst,
                RemittanceAmountInclGst = v.RemittanceAmountInclGst,
                DisputeAmountExclGst = v.DisputeAmountExclGst,
                DisputeAmountGst = v.DisputeAmountGst,
                DisputeAmountInclGst = v.DisputeAmountInclGst,
                IsMdpInvoice = v.IsMdpInvoice,

                InvoiceFile = v.InvoiceFile == null ? new InvoiceFileItemDto() : (InvoiceFileItemDto)v.InvoiceFile,

                RemittanceDetails = v.RemittanceDetails == null ? [] : v.RemittanceDetails.Select(x => new RemittanceDetailItemDto
                {
                    RemittanceDetailId = x.RemittanceDetailId,
                    OrgId = x.OrgId,
                    RemittanceFileId = x.RemittanceFileId,
                    RemittanceTaldazaFileId=x.RemittanceFile?.FileId??0,
                    InvoiceId = x.InvoiceId,
                    JurisdictionId = x.JurisdictionId,
                    PaymentDate = x.PaymentDate,
                    PaymentReference = x.PaymentReference,
                    AmountPaidExclGst = x.AmountPaidExclGst,
                    AmountPaidGst = x.AmountPaidGst,
                    AmountPaidIclGst = x.AmountPaidIclGst,
                    RemittanceDetailStatusId = x.RemittanceDetailStatusId,
                    InvoiceDueDate=x.Invoice.DueDate,
                    InvoiceIssueDate=x.Invoice.InvoiceDate,
                    InvoiceNumber=x.Invoice.InvoiceNumber,
                    DistributorId=x.DistributorId,
                    DistributorCode=x.Distributor.DistributorCode,
                    CreatedOnUtc=x.CreatedOnUtc,
                    ModifiedOn=x.ModifiedOn
                    
                }).ToList()
            };

            // Needs InvoiceFile.Distributor loaded whenever InvoiceFile is present, or the
            // dereference throws.
            if (v.InvoiceFile != null)
            {
                // The code comes from the file's distributor and not from the summary. A null code
                // on that distributor becomes empty, keeping the base default.
                dto.DistributorCode = v.InvoiceFile.Distributor.DistributorCode ?? string.Empty;
            }
            // A null collection keeps the empty default list.
            if (v.InvoiceLineItems != null)
            {
                // Each loaded line item uses its own explicit cast, and the spread builds a new
                // list that replaces the empty default.
                dto.LineItems = [.. v.InvoiceLineItems.Select(x => (TaldazaInvoiceLineItemDto)x)];
            }

            // AmountOutstandingInclGst on the result follows from the copied totals. For example,
            // AmountInclGst 550.00 with RemittanceAmountInclGst 550.00 reads as 0.00.
            return dto;
        }

        /// <summary>
        /// Filled only when the source line items are loaded; otherwise it stays an empty list.
        /// </summary>
        public List<TaldazaInvoiceLineItemDto> LineItems { get; set; } = [];

        /// <summary>
        /// These collections are not filled by the cast. They stay empty until a caller sets them.
        /// </summary>
        public List<InvoiceSummaryItemDto> RelatedInvoices { get; set; } = [];

        /// <summary>
        /// Never null after the cast. A summary with no loaded file gets a blank item, so readers
        /// need no null check but must not treat a blank item as a real file.
        /// </summary>
        public InvoiceFileItemDto InvoiceFile { get; set; } = new InvoiceFileItemDto();

        public List<TaldazaFileItemDto> RelatedFiles { get; set; } = [];

        public List<InvoiceCheckListItemDto> CheckListItems { get; set; } = [];
        
        /// <summary>
        /// The cast replaces this with one item per loaded remittance detail, in source order.
        /// </summary>
        public List<RemittanceDetailItemDto> RemittanceDetails { get; set; } = [];
    }
}
