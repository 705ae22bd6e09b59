/*
 * Describes a data point request: the columns to return, an optional title, a date range and an
 * aggregation level. Nested options cover processing (validate only, output format, file name) and
 * saving the view under a name.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Interface;

public class DataPointQueryDto
{
    public List<RequestedDataColumn> Columns { get; set; } = [];
    public string? Title { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    /// <summary>
    /// The converter reads and writes this enum as its member name rather than its number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public AggregationLevel? AggregationLevel { get; set; }

    public ProcessingOptions Processing { get; set; }
    public ViewOptions View { get; set; }

    public class ProcessingOptions
    {
        public bool ValidateOnly { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public DataFormat? Format { get; set; }
        public string? FileName { get; set; }
    }

    public class ViewOptions
    {
        public bool Save { get; set; }
        public bool Public { get; set; }
        public string Name { get; set; } = string.Empty;
    }

}
