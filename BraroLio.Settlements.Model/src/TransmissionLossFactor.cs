/*
 * CSV row of a transmission loss factor for each connection point and region. Format fixes the
 * date layouts, and the nullable LASTCHANGED and SECONDARY_TLF read empty cells as null.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class TransmissionLossFactor
{
    public string CONNECTIONPOINTID { get; set; } = string.Empty;
    public string REGIONID { get; set; } = string.Empty;
    public decimal TRANSMISSIONLOSSFACTORVALUE { get; set; }

    [Format("yyyy-MM-dd")]
    public DateTime EFFECTIVEDATE { get; set; }

    public decimal VERSIONNO { get; set; }

    [Format("yyyy-MM-dd HH:mm:ss")]
    public DateTime? LASTCHANGED { get; set; }

    public decimal? SECONDARY_TLF { get; set; }
}
