using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

/// <summary>
/// Per-organisation settings row, keyed by OrgCode (at most 50 characters) and read back through
/// GetOrgOptions.
/// </summary>
public class OrgOption
{
    /// <summary>
    /// Org Code for this client
    /// </summary>
    [Key]
    [Column("orgCode")]
    [StringLength(50)]
    public string OrgCode { get; set; }

    /// <summary>
    /// Start date for the use of the client system.
    /// All settlements and other data should be after this date
    /// </summary>
    [Column(TypeName = "date")]
    public DateTime SystemStartDate { get; set; }

    /// <summary>
    /// num hours on basis of pmd 5 min that half hours are considered complete for settlement
    /// </summary>
    public int PmdWaitTimeHours { get; set; }
        
    /// <summary>
    /// num days to wait after settlement case end before generating settlement detail data
    /// </summary>
    public int WaitTimeSettleDetail { get; set; }

    /// <summary>
    /// This is the number of weeks prior to the settlement start date to search for all pod dates
    /// </summary>
    public int SettleLookBackWeeks { get; set; }

    /// <summary>
    /// num days settlement end date plus wait before seeking a matching data for settlement data to compare detail with
    /// </summary>
    public int WaitTimeHoursCompareDetail { get; set; }

    /// <summary>
    /// max hours to wait for an data increment between creation and more data
    /// </summary>
    public int MaxWaitTime { get; set; }
        
    /// <summary>
    /// max hh exceptions saved to file
    /// </summary>
    public int MaxExceptionsToProcess { get; set; }


    /// <summary>
    /// the max number of rows to export for a participant, max rows for excel is 1,000,000 but open office only 65,535 so this should be the default
    /// </summary>
    public int MaxExportRows { get; set; }

    /// <summary>
    /// Limit on the number of RM17 files to request per day
    /// </summary>
    public int MaxRm17Requests { get; set; }
}
