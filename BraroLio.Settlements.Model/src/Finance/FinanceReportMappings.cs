/*
 * One finance report column: its sort order, column name, value type and a mappings string.
 */
namespace BraroLio.Settlements.Model.Finance;

public class FinanceReportMappings
{
    public int SortOrder { get; set; }
    public string ReportColumn { get; set; } = string.Empty;
    public string ValueType { get; set; } = string.Empty;
    public string Mappings { get; set; } = string.Empty;
}
