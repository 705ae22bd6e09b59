/*
 * Status line for one participant's export on a due date. It gives the export name, status,
 * trigger, file and row counts and the exported file. Optional settlement case details sit
 * alongside. Nullable members may be absent, and IsCaseProcessDue is held as an int.
 */
namespace BraroLio.Settlements.Model;

public class DailyExportSummary
{
    public int ExportStatusId { get; set; }
    public int ParticipantId { get; set; }
    public string? ParticipantCode { get; set; }
    public string? ExportName { get; set; }
    public DateOnly ExportDueDate { get; set; }
    public string? ExportStatus { get; set; }
    public string? TriggerType { get; set; }
    public int ExportedFileCount { get; set; }
    public DateTime ExportedUtc { get; set; }
    public string? ExportedFile { get; set; }

    public string? SettlementCase { get; set; }
    public DateOnly? SettlementDueDate { get; set; }
    public string? CaseProcessed { get; set; }
    public int IsCaseProcessDue { get; set; }
    public int ExportedRowCount { get; set; }
}
