/*
 * Summarises one account statement with totals, allocation and due date, and computes voided,
 * unpaid and overdue amounts from them.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class StatementRecordDto
{
    public string StatementNumber { get; set; } = string.Empty;
    public decimal Total { get; set; }
    public decimal AllocatedAmount { get; set; }
    public decimal UnAllocatedAmount { get; set; }
    public DateTime DueDate { get; set; }
    public int AccountStatementStatusId { get; set; }
    public bool IsVoided => AccountStatementStatusId == 4; //Voided = 4
    /// <summary>
    /// The cut-off is the date of UTC now plus 12 hours. A nonnegative unallocated amount is unpaid
    /// if due on or after it and overdue if before; negative gives 0 for both.
    /// </summary>
    public decimal UnPaidAmount => UnAllocatedAmount < 0
                ? 0
                : (DueDate >= DateTime.UtcNow.AddHours(12).Date ? UnAllocatedAmount : 0); // do not show time
    public decimal Overdue => UnAllocatedAmount < 0
                ? 0
                : (DueDate < DateTime.UtcNow.AddHours(12).Date ? UnAllocatedAmount : 0);// do not show time

    public DateTime IssueDate { get; set; }
    public int TotalInvoices { get; set; }
    public DateTime PeriodToDate { get; set; }
}
