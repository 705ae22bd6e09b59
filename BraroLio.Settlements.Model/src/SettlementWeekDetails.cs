/*
 * Summarises one settlement week from its participant rows, recomputing counts, MWh and dollar
 * totals and billed-versus-total differences from ParticipantDetails on every read. ReportedStatus
 * picks either the highest participant status or a date-based status from the due dates.
 * NextStatus, NextStatusText and NextStatusDue all step on from ReportedStatus.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model;

public class SettlementWeekDetails
{
    /// <summary>
    /// These are the details for each Velrania and Market participant included in this weeks settlement
    /// </summary>
    public readonly List<SettlementParticipantInfo> ParticipantDetails = [];

    /// <summary>
    /// The largest participant status stands for the week, going by enum order; an empty list gives
    /// None, since Max would throw on it.
    /// </summary>
    private SettlementRunStatus Status =>
        ParticipantDetails.Any() ? ParticipantDetails.Max(x => x.Status) : SettlementRunStatus.None
        ;

    public int TotalParticipants => ParticipantDetails.Select(x => x.ParticipantCode).Distinct().Count();
    public decimal TotalMwh => ParticipantDetails.Sum(x => x.TotalMwh);
    public decimal BilledMwh => ParticipantDetails.Sum(x => x.BilledMwh);
    public decimal DiffMwh => TotalMwh - BilledMwh;

    /// <summary>
    /// Under 0.1 MWh of total the result is 0, avoiding division by a near-zero total; otherwise,
    /// for example, 200 total and 190 billed give 10/200*100 = 5.0, rounded to one place.
    /// </summary>
    public decimal PercentageDiff => Math.Round(
        Math.Abs(TotalMwh) < .1m ? 0 : Math.Abs(TotalMwh - BilledMwh) / Math.Abs(TotalMwh) * 100, 1);

    public decimal TotalDollars => ParticipantDetails.Sum(x => x.TotalDollars);
    public decimal BilledDollars => ParticipantDetails.Sum(x => x.BilledDollars);
    public decimal DiffDollars => TotalDollars - BilledDollars;

    public decimal PercentageDiffDollars => Math.Round(
        Math.Abs(TotalDollars) < 1 ? 0 : Math.Abs(TotalDollars - BilledDollars) / Math.Abs(TotalDollars) * 100, 1);

    /// <summary>
    /// On an empty list All gives true and Any gives false, so a week with no participants reads as
    /// processed and not in progress.
    /// </summary>
    public bool Processed => ParticipantDetails.All(x => x.Processed);
    public bool InProgress => ParticipantDetails.Any(x => x.InProgress);
    /// <summary>
    /// The highest participant case number; with no participants it is 0, as Status guards for it.
    /// </summary>
    public int CaseNumber => ParticipantDetails.Any() ? ParticipantDetails.Max(x => x.CaseNumber) : 0;

    public DateTime StartDate { get; set; }
    /// <summary>
    /// Year and Month come from this end day, so a week running from December into January takes
    /// the new year.
    /// </summary>
    private DateTime EndDate => StartDate.AddDays(6);

    public int Year       => EndDate.Year;
    public int WeekNumber { get; set; }
    /// <summary>
    /// Keys order by year, then week, while WeekNumber stays below 100.
    /// </summary>
    public int Key        => Year * 100 + WeekNumber;
    public int Month      => EndDate.Month;

    public DateTime PrelimDue   { get; set; }
    public DateTime FinalDue    { get; set; }
    public DateTime Rev1Due     { get; set; }
    public DateTime Rev2Due     { get; set; }
    public DateTime PaymentDue  { get; set; }

    public bool ExceedsThreshold(SettlementOptionModel settlementOptions)
    {
        // The dollar difference and its percentage are checked, as the rule's limits are in
        // dollars.
        return settlementOptions.ExceedsThreshold(DiffDollars, PercentageDiffDollars);
    }

    /// <summary>
    /// Calculates the status this should be run at today for Sites Report\Settlements report to show the 
    /// run as say estimate when nothing has been run yet
    /// </summary>
    private SettlementRunStatus StatusDue
    {
        get
        {
            // Today is the UTC date shifted ten hours ahead, not the server's local date.
            DateTime now = DateTime.UtcNow.AddHours(10).Date;

            // Checked from the latest stage down, so the last due date already passed wins; each
            // date must be strictly passed, so on PrelimDue itself the result is still Estimate
            // once StartDate is reached. An unset due date is DateTime.MinValue, which every date
            // passes.
            if (now > Rev2Due) return SettlementRunStatus.Rev2;
            if (now > Rev1Due) return SettlementRunStatus.Rev1;
            if (now > FinalDue) return SettlementRunStatus.Final;
            if (now > PrelimDue) return SettlementRunStatus.Prelim;
            if (now >= StartDate) return SettlementRunStatus.Estimate;
            return SettlementRunStatus.None;
        }
    }

    /// <summary>
    /// The status reported for this settlement.  See also StatusDue above.
    /// </summary>
    public SettlementRunStatus ReportedStatus
    {
        get
        {
            // When Status compares at or above None, the date-based StatusDue is reported instead
            // of the participant status.
            if (Status >= SettlementRunStatus.None) return StatusDue;
            return Status;
        }
    }

    static string StatusText(SettlementRunStatus s)
    {
        return s switch
        {
            SettlementRunStatus.Prelim => "Preliminary",
            SettlementRunStatus.Final => "Final",
            SettlementRunStatus.Rev2 => "Revision 2",
            SettlementRunStatus.Rev1 => "Revision 1",
            SettlementRunStatus.Estimate => "Estimated",
            _ => "N/A"
        };
    }
    public string ReportStatusText => StatusText(ReportedStatus);
    
    public string NextStatusText => $"{(NextStatus() == SettlementRunStatus.None ? "" : StatusText(NextStatus()))}";

    public SettlementRunStatus NextStatus()
    {
        // Rev2 is the last stage and yields None; anything unlisted, None included, restarts at
        // Prelim.
        return ReportedStatus switch
        {
            SettlementRunStatus.Prelim => SettlementRunStatus.Final,
            SettlementRunStatus.Final => SettlementRunStatus.Rev1,
            SettlementRunStatus.Rev2 => SettlementRunStatus.None,
            SettlementRunStatus.Rev1 => SettlementRunStatus.Rev2,
            SettlementRunStatus.Estimate => SettlementRunStatus.Prelim,
            _ => SettlementRunStatus.Prelim
        };
    }

    public DateTime? NextStatusDue()
    {
        // Null once NextStatus is None, that is, after Rev2.
        return NextStatus() switch
        {
            SettlementRunStatus.Prelim => PrelimDue,
            SettlementRunStatus.Final => FinalDue,
            SettlementRunStatus.Rev2 => Rev2Due,
            SettlementRunStatus.Rev1 => Rev1Due,
            SettlementRunStatus.Estimate => PrelimDue,
            _ => null
        };
    }
    

}
