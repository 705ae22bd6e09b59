/*
 * Holds one reconciliation row per case, participant and component. The demand and amount figures
 * are nullable, so a blank CSV cell can stay null instead of becoming zero.
 */
using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class ReconciliationRawData
{
  public int CaseID { get; set; }
  /// <summary>
  /// None of the strings has an initializer, so each is null until it is set.
  /// </summary>
  public string ParticipantCode { get; set; }
  public string SettleType { get; set; }
  public int? BillingPeriod { get; set; }

  /// <summary>
  /// Both dates are non-nullable, unlike BillingPeriod, so every row needs both in day-first form
  /// for parsing to succeed.
  /// </summary>
  [Format("dd/MM/yyyy")]
  public DateTime BillingPeriodStart { get; set; }

  [Format("dd/MM/yyyy")]
  public DateTime BillingPeriodEnd { get; set; }
  public string SwapContract { get; set; }
  public string Customer { get; set; }
  public string Network { get; set; }
  public string Jurisdiction { get; set; }
  public string GlAccountCode { get; set; }
  public string ContractClass { get; set; }
  public string Component { get; set; }
  public decimal? TniDemandMWh { get; set; }
  public decimal? RrnDemandMWh { get; set; }
  public decimal? FloatingAMount { get; set; }
  public decimal? FixedAmount { get; set; }
  public decimal? FixedAmountRatio { get; set; }
  /// <summary>
  /// These four repeat the figures above under the same names with a UFE suffix. Nothing here
  /// computes one set from the other.
  /// </summary>
  public decimal? TniDemandMWhUFE { get; set; }
  public decimal? RrnDemandMWhUFE { get; set; }
  public decimal? FloatingAMountUFE { get; set; }
  public decimal? FixedAmountUFE { get; set; }
}
