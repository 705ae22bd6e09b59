/*
 * Maps one data-stream standing-data record to its market-schema table and satisfies IStandingData
 * through a fixed RecordName and a Key built from Suffix. Each record has a validity window and an
 * Active flag, plus a nullable link to its parent Site.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain;

#nullable disable
[Table("StandingDataDataStreams", Schema = "market")]
public class StandingDataDataStreams : IStandingData
{


    [Key]
    public Guid Id { get; set; }
    public string Nmi { get; set; } = string.Empty;
    public string Suffix { get; set; } = string.Empty;
    public string ProfileName { get; set; }
    public int? AveragedDailyLoad { get; set; }
    public string DataStreamType { get; set; }
    public string Status { get; set; }
    public int? SequenceNumber { get; set; }


    public string RecordName => "StandingDataDataStreams";

    /// <summary>
    /// The key is Suffix upper-cased, so "e1" and "E1" give the same key; Suffix starts as an empty
    /// string, so a new instance yields an empty key rather than throwing.
    /// </summary>
    public string Key => Suffix.ToUpper();

    public DateTime CreationDate { get; set; }
    public DateTime MaintenanceDate { get; set; }

    public bool Active { get; set; }
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }

    public Guid? ParentSite_Id { get; set; }
    [ForeignKey("ParentSite_Id")]
    public Site ParentSite { get; set; }

    public Guid? CreatedByTransaction_Id { get; set; }
    public Guid? ModifiedByTransaction_Id { get; set; }

    public override string ToString()
    {
        var status = Active == true ? "active" : "inactive";
        // Prints the key, active or inactive, and both dates as dd-MMM-yyyy, with the month name
        // taken from the current culture.
        return $"{Key} {status} {FromDate:dd-MMM-yyyy} {ToDate:dd-MMM-yyyy}";
    }
}
