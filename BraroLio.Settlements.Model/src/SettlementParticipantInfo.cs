/*
 * Compares a participant's total against billed energy and dollars, and turns the dollar
 * comparison into a process status using a SettlementOptionModel. Colour returns that status as
 * its enum name.
 */
using BraroLio.Settlements.Model.Enums;
using BraroLio.Portal.Model.Enums;
using System;

namespace BraroLio.Settlements.Model;

public class SettlementParticipantInfo
{
  public string ParticipantCode { get; set; } = string.Empty;
  public decimal TotalMwh { get; set; }
  public decimal BilledMwh { get; set; }
  /// <summary>
  /// Yields 0 when the total's magnitude is under 0.1, which avoids dividing by zero. Otherwise, a
  /// total of 200 and billed 190 gives 10 / 200 * 100 = 5.0, rounded to one decimal.
  /// </summary>
  public decimal PercentageDiff => Math.Round(Math.Abs(TotalMwh) < 0.1m
    ? 0
    : Math.Abs(TotalMwh - BilledMwh) / Math.Abs(TotalMwh) * 100, 1);
  public decimal DiffMwh => TotalMwh - BilledMwh;
  public decimal TotalDollars { get; set; }
  public decimal BilledDollars { get; set; }
  /// <summary>
  /// Follows the same scheme on dollars, with the cut-off at 1 instead of 0.1.
  /// </summary>
  public decimal PercentageDiffDollars => Math.Round(Math.Abs(TotalDollars) < 1
    ? 0
    : Math.Abs(TotalDollars - BilledDollars) / Math.Abs(TotalDollars) * 100, 1);
  public decimal DiffDollars => TotalDollars - BilledDollars;
  /// <summary>
  /// A zero in either the total or the billed figure counts as not processed.
  /// </summary>
  public bool Processed => TotalMwh != 0 && BilledMwh != 0;
  public bool ExceedsThreshold(SettlementOptionModel settlementOptions) => settlementOptions.ExceedsThreshold(DiffDollars, PercentageDiffDollars);
  public bool InProgress { get; set; } = false;
  public int CaseNumber { get; set; }
  public SettlementRunStatus Status { get; set; }
  public bool Authorised { get; set; }
  /// <summary>
  /// InProgress takes precedence over everything, then an unprocessed row, and only then the dollar
  /// threshold. Within each threshold outcome, Authorised chooses between the two statuses.
  /// </summary>
  public ProcessStatus GetProcessStatus(SettlementOptionModel settlementOptions)
  {
    if (InProgress)
      return ProcessStatus.InProgress;

    if (!Processed)
      return ProcessStatus.NotCompleted;

    if (ExceedsThreshold(settlementOptions))
    {
      if (Authorised)
        return ProcessStatus.ExceedsAuthorised;

      return ProcessStatus.ExceedsNotAuthorised;

    }
    if (Authorised)
      return ProcessStatus.MatchesAuthorised;

    return ProcessStatus.MatchesNoAuthorised;
  }
  public string Colour(SettlementOptionModel settlementOptions) => GetProcessStatus(settlementOptions).ToString(); 
}
