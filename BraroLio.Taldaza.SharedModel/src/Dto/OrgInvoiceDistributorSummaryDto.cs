/*
 * Holds one distributor's due-invoice totals for an organisation. NextDueDate stays null when no
 * date has been set, and the count and both amounts start at zero.
 */
namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class OrgInvoiceDistributorSummaryDto
    {
        public string DistributorName { get; set; } = string.Empty;

        public int InvoicesDue { get; set; } = 0;

        public DateOnly? NextDueDate { get; set; } = null;

        public decimal DueAmount { get; set; } = 0;

        public decimal DisputedAmount { get; set; } = 0;
    }
}
