/*
 * Describes one requested data column: its name, column type, optional unit and aggregation, and a
 * free-form configuration map that starts empty.
 */
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Interface;

public class RequestedDataColumn
{
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Enum values here serialize as their member names in JSON.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public DataColumnType ColumnType { get; set; }

    public string? Unit { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public AggregationType? Aggregation { get; set; }

    public Dictionary<string, object> Configuration { get; set; } = new();
}
