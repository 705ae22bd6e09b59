/*
 * Plain data holder for one settlement case. It carries participant and organisation identifiers,
 * the contract year, week and date range, and processing and settlement status. It also has two
 * meter-data stage flags and invoice amounts and totals. Every string member starts empty, so a
 * new instance holds no null strings.
 */
namespace BraroLio.Settlements.Model;

public class Case
{
    public int CaseId { get; set; }
    public int ParticipantId { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }

    /// <summary>
    /// Only DueDate is nullable, so an unset due date reads as null. An unset Startdate or Enddate
    /// reads as DateTime.MinValue.
    /// </summary>
    public DateTime? DueDate { get; set; }
    public DateTime Startdate { get; set; }
    public DateTime Enddate { get; set; }
    public CaseProcessingStatus ProcessingStatus { get; set; }
    public string SettlementStatus { get; set; } = string.Empty;

    public bool MeterDataStageCompleted { get; set; }
    public bool InitialMeterDataLoaded { get; set; }

    public int BillRunNumber { get; set; }
    public DateTime AemoInvoiceReceived { get; set; }
    public int Rev1SettlementCaseId { get; set; }
    public int Rev2SettlementCaseId { get; set; }
    public decimal AemoInvoiceExGst { get; set; }
    public decimal AemoInvoiceGst { get; set; }
    public decimal AemoInvoiceIncGst { get; set; }
    public decimal AemoInvoiceReallocation { get; set; }
    public decimal TotalSettlementDraveDorst { get; set; }
    public decimal AemoTotalMwhWithUfe { get; set; }
}
