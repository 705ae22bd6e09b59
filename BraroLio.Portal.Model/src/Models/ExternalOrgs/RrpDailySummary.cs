/*
 * Pairs a SettlementDate with a PeriodCount held as a string.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class RrpDailySummary
{

    public DateTime SettlementDate { get; set; }
    public string PeriodCount { get; set; }


}
