/*
 * Defines the result shapes of a data comparison: typed change-record lists for five kinds of
 * standing data, and a generic nesting of table, date range, record and field changes.
 * ComparePropertyAttribute carries no data and only marks properties; the code that reads the
 * attribute decides which properties it selects. PropertyCompareResult reports, for one named
 * property, whether the original and the target values are each judged correct.
 */
using BraroLio.MarketIntegration.Domain;

namespace BraroLio.Settlements.Model
{
    /// <summary>
    /// AttributeUsage limits this attribute to properties, so applying it to a field or a class is
    /// a compile error.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComparePropertyAttribute : Attribute
    {
    }

    public class ComparisonResult
    {
        public List<StandingDataChangeRecord<StandingDataMaster>> ChangesStandingDataMaster { get; set; } = new List<StandingDataChangeRecord<StandingDataMaster>>();
        public List<StandingDataChangeRecord<StandingDataRoles>> ChangesStandingDataRoles { get; set; } = new List<StandingDataChangeRecord<StandingDataRoles>>();
        public List<StandingDataChangeRecord<StandingDataMeters>> ChangesStandingDataMeters { get; set; } = new List<StandingDataChangeRecord<StandingDataMeters>>();
        public List<StandingDataChangeRecord<StandingDataMeterRegisters>> ChangesStandingDataMeterRegisters { get; set; } = new List<StandingDataChangeRecord<StandingDataMeterRegisters>>();
        public List<StandingDataChangeRecord<StandingDataDataStreams>> ChangesStandingDataDataStreams { get; set; } = new List<StandingDataChangeRecord<StandingDataDataStreams>>();
        /// <summary>
        /// TableChanges, Success and the nested lists below are public fields rather than
        /// properties, each initialised. A new result is therefore empty and successful until a
        /// caller appends changes or clears Success.
        /// </summary>
        public List<TableChange> TableChanges = new List<TableChange>();
        public bool Success = true;
    }

    public class TableChange
    {
        public string TableName { get; set; } = string.Empty;
        /// <summary>
        /// Each table's changes are grouped by date range, and each range holds records identified
        /// by Key, which in turn hold their individual FieldChange entries.
        /// </summary>
        public List<DateRange> DateRanges = new List<DateRange>();
    }

    public class DateRange
    {
        public DateTime Fromdate { get; set; }
        public DateTime Todate { get; set; }
        public List<RecordChange> RecordChanges = new List<RecordChange>();
    }

    public class RecordChange
    {
        public DataChangeType ChangeType { get; set; }
        public string Key { get; set; } = string.Empty;
        public List<FieldChange> FieldChanges = new List<FieldChange>();
    }

    public class PropertyCompareResult
    {
        public string? PropertyName { get; set; }
        public bool IsOriginalCorrect { get; set; }
        public bool IsTargetCorrect { get; set; }
    }
}
