/*
 * Records one export run: where the file went (container, location, name, URL), when it was last
 * exported, how many rows it held, and for which organisation, case and participant.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
	public class ExportDetail
	{
		public int ExportDetailId { get; set; }
		public string? OrgCode { get; set; }
		public string? ExportName { get; set; }
		public DateTime LastExported { get; set; }
		public string? Container { get; set; }
		public string? FileLocation { get; set; }
		public string? FileName { get; set; }
		public string? FileUrl { get; set; }
		public int CaseId { get; set; }
		public int RowCount { get; set; }
		public int ParticipantId { get; set; }
		public string? Notes { get; set; }
	}
}
