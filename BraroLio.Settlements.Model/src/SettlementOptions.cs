/*
 * Defines the dollar and percentage limits for flagging a difference, plus the wait, look-back and
 * row-count settings with their defaults.
 */
using System;

namespace BraroLio.Settlements.Model;

public record SettlementOptionModel(int MinDollars, int MaxDollars, decimal MaxPercentage)
{
  public int MinDollars { get; init; } = MinDollars;
  public int MaxDollars { get; init; } = MaxDollars;
  public decimal MaxPercentage { get; init; } = MaxPercentage;

  /// <summary>
  /// The checks run in order. A dollar magnitude at or below MinDollars never flags, and one at or
  /// above MaxDollars always flags; anything between flags only if the percentage exceeds
  /// MaxPercentage. With limits 100, 1000 and 5, -80 gives false, 1500 gives true, and 400 at 5.0
  /// gives false.
  /// </summary>
  public bool ExceedsThreshold(decimal diffDollars, decimal percentageDIff)
  {
    if (Math.Abs(diffDollars) <= MinDollars)
      return false;

    if (Math.Abs(diffDollars) >= MaxDollars)
      return true;

    return percentageDIff > MaxPercentage;
  }
}

public class SettlementOptions
{
  public DateTime SystemStartDate { get; set; } = new DateTime(2023, 2, 5);
  public int PmdWaitTimeHours { get; set; } = 24;
  public int WaitTimeSettleDetail { get; set; } = 24;
  public int SettleLookBackWeeks { get; set; } = 10;
  public int WaitTimeHoursCompareDetail { get; set; } = 48;
  public int MaxWaitTime { get; set; } = 48;
  public int MaxExceptionsToProcess { get; set; } = 100;
  public int MaxExportRows { get; set; } = 1000000;
}
