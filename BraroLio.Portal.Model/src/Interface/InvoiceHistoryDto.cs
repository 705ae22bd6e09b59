/*
 * Holds one period date with its paid, overdue, not-paid and estimated invoice amounts.
 */
namespace BraroLio.Portal.Model.Interface
{
    public class InvoiceHistoryDto
    {
        public DateTime PeriodDate { get; set; }
        public decimal Paid { get; set; }

        public decimal Overdue { get; set; }
        public decimal NotPaid { get; set; }

        public decimal Estimated { get; set; }
    }
}
