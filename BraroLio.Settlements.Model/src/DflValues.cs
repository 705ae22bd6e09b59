/*
 * Dated value record with a code, description, jurisdiction and a decimal value valid from
 * FromDate to ToDate. CsvHelper Format attributes fix the date text for reading and writing.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class DflValues
{
    public int DlfValueId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string Jurisdiction { get; set; } = string.Empty;

    [Format("yyyy-MM-dd")]
    public DateTime FromDate { get; set; }

    [Format("yyyy-MM-dd")]
    public DateTime ToDate { get; set; }

    public decimal Value { get; set; }

    [Format("yyyy-MM-dd HH:mm:ss")]
    public DateTime LastChangedUtc { get; set; }
}
