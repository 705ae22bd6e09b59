/*
 * Keeps an invoice summary record in text form: dates, amounts, GST values, transaction ids and
 * counts are all nullable strings, so nothing is parsed or range-checked when the object is
 * filled. OrgId is the only typed field. A missing value appears as null, not as zero or a default
 * date.
 */
namespace BraroLio.Taldaza.SharedModel.Dto
{ 
    public class TaldazaInvoiceSummaryProfileDto
    {
        public string? RecordType { get; set; }

        public int OrgId { get; set; }

        public string? InvoiceNumber { get; set; }

        public string? UniqueInvoiceNumber { get; set; }

        public string? Nmi { get; set; }

        public string? CheckSum { get; set; }

        public string? InvoiceDate { get; set; }

        public string? DueDate { get; set; }

        public string? RetailerName { get; set; }

        public string? RetailerAbn { get; set; }

        public string? DistributorName { get; set; }

        public string? DistributorAbn { get; set; }

        public string? GstTaxInvoiceStatus { get; set; }

        public string? AmountExclGst { get; set; }

        public string? AmountGst { get; set; }

        public string? AmountInclGst { get; set; }

        public string? GstIndicator { get; set; }

        public string? FirstTransactionId { get; set; }

        public string? LastTransactionId { get; set; }

        public string? TotalTransactionCount { get; set; }

        public string? TotalInvoiceLineItems { get; set; }
    }

}
