/*
 * Per-query tally pairing a query identifier with two integer counts.
 */
namespace BraroLio.Settlements.Model;

public class CsvStandingDataQualitySummary
{
    public string QueryId { get; set; } = string.Empty;
    public int Count { get; set; }
    public int QueryCount { get; set; }
}
