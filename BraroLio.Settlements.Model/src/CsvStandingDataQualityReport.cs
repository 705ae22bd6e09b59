/*
 * Flat row for a standing-data quality report. It holds three dates, query, participant and role
 * identifiers, and source and table names. It also has an NMI with its status and classification,
 * plus generic key and value columns. All strings start as empty strings.
 */
namespace BraroLio.Settlements.Model;

public class CsvStandingDataQualityReport
{
    public DateTime Stat_Date { get; set; }
    public DateTime NMIStart_Date { get; set; }
    public DateTime NMIEnd_Date { get; set; }
    public string H { get; set; } = string.Empty;
    public string QueryId { get; set; } = string.Empty;
    public string ParticipantId { get; set; } = string.Empty;
    public string RoleId { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    public string Table { get; set; } = string.Empty;
    public string NMI { get; set; } = string.Empty;
    public string SDR_Key2 { get; set; } = string.Empty;
    public string SDR_Key3 { get; set; } = string.Empty;

    public string NMI_Status { get; set; } = string.Empty;
    public string NMI_Classification { get; set; } = string.Empty;
    public string Value3 { get; set; } = string.Empty;
    public string Value4 { get; set; } = string.Empty;
    public string Value5 { get; set; } = string.Empty;
}
