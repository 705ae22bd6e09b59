using System.ComponentModel;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

/// <summary>
/// One CSV row per day and transmission node, comparing market MWh and dollars with Alsalio's own,
/// with and without UFE.
/// </summary>
public class TniDailyTotal
{
    public int SettlementCase { get; set; }
    public int SettlementWeek { get; set; }

    /// <summary>
    /// CsvHelper reads and writes this date only as day/month/year.
    /// </summary>
    [Format("dd/MM/yyyy")]
    public DateTime SettlementDate { get; set; }

    public string ParticipantCode { get; set; } = string.Empty;
    public string TNI { get; set; } = string.Empty;
    public decimal MLF { get; set; }
    public decimal AemoMWhExclUFE { get; set; }
    public decimal AemoMWhIncUFE { get; set; }
    public decimal AemoDollars { get; set; }
    public decimal AlsalioMWhExclUFE { get; set; }
    public decimal AlsalioMWhIncUFE { get; set; }
    public decimal AlsalioDollars { get; set; }
    public decimal DiffMWh { get; set; }
    public decimal DiffMWhIncUFE { get; set; }

    /// <summary>
    /// DisplayName sets a caption for UI binding, not the CSV header.
    /// </summary>
    [DisplayName ("Diff$")]
    public decimal DiffDollars { get; set; }
}
