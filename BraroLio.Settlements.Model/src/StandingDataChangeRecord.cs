/*
 * Wraps one standing-data record of type T with its field-level changes, change type, comment and
 * two overlap flags; ToString prints record name, change type, key and date range.
 */
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.Settlements.Model;

public class StandingDataChangeRecord<T>(T newRecord) where T : IStandingData
{
    public List<FieldChange> Changes { get; set; } = [];
    public string Comment { get; set; } = string.Empty;
    public bool OverlapsExisting;
    public bool Overlapped;

    public DataChangeType StandingDataChangeType { get; set; }
    public T Record { get; init; } = newRecord;

    public override string ToString()
    {
        return $"Change {Record.RecordName} {StandingDataChangeType}  {Record.Key} {Record.FromDate:dd-MMM-yyyy} {Record.ToDate:dd-MMM-yyyy}";
    }
}
