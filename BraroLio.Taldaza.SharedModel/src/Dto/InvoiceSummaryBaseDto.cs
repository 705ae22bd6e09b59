/*
 * Holds the shared fields of an invoice summary: identifiers, dates, GST amounts, dispute state
 * and remittance and dispute totals. String fields start as empty strings rather than null, and
 * the dates are nullable DateOnly values.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class InvoiceSummaryBaseDto
    {
        public int OrgId { get; set; }

        public int InvoiceFileId { get; set; }

        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        public string Nmi { get; set; } = string.Empty;

        public string Checksum { get; set; } = string.Empty;

        public string InvoiceNumber { get; set; } = string.Empty;

        public string UniqueInvoiceNumber { get; set; } = string.Empty;

        public string DistributorCode { get; set; } = string.Empty;

        public string DistributorAbn { get; set; } = string.Empty;

        public DateOnly? InvoiceDate { get; set; }

        public DateOnly? DueDate { get; set; }

        public string InvoiceType { get; set; } = string.Empty;

        public int? InvoiceTaldazaStatusId { get; set; }

        public string GstIndicator { get; set; } = string.Empty;

        public decimal AmountExclGst { get; set; }

        public decimal GstPayable { get; set; }
        
        public decimal AmountInclGst { get; set; }
        /// <summary>
        /// Computed on every read and never stored; for example, AmountInclGst 110.00 with
        /// RemittanceAmountInclGst 40.00 gives 70.00. It turns negative if the remittance exceeds
        /// the invoice amount, and it uses only the GST-inclusive pair of values.
        /// </summary>
        public decimal AmountOutstandingInclGst => AmountInclGst - RemittanceAmountInclGst;
        public bool IsDispute { get; set; }

        public DateOnly? PeriodStart { get; set; }

        public DateOnly? PeriodEnd { get; set; }

        /// <summary>
        /// Set from the stored status id in InvoiceSummaryDataDto; a null status gives the default.
        /// </summary>
        public eTaldazaInvoiceStatus InvoiceSummaryStatusId { get; set; }


        /// <summary>
        /// Tracks the state of the dispute check, and DisputeCheckCompletedAtUtc stays null until a
        /// completion time is recorded.
        /// </summary>
        public eDisputeCheckStatus DisputeCheckStatus { get; set; }

        public DateTime? DisputeCheckCompletedAtUtc { get; set; }

        public string ChargeStatus { get; set; } = string.Empty;
        public bool IsCredit { get; set; }

        /// <summary>
        /// Remittance totals are kept as three separate values, and none of them is derived from
        /// the others in this class.
        /// </summary>
        public decimal RemittanceAmountExclGst { get; set; }
        public decimal RemittanceAmountGst { get; set; }
        public decimal RemittanceAmountInclGst { get; set; }



        /// <summary>
        /// Like the remittance totals, the three dispute amounts are stored independently, and
        /// nothing here checks that exclusive plus GST equals inclusive.
        /// </summary>
        public decimal DisputeAmountExclGst { get; set; }
        public decimal DisputeAmountGst { get; set; }
        public decimal DisputeAmountInclGst { get; set; }

        public bool IsMdpInvoice { get; set; } = false;
    }
}
