/*
 * Holds one billing period's case ids. All fields are nullable, so missing cells can stay null,
 * and the start and end dates are read day-first.
 */
using CsvHelper.Configuration.Attributes;
using System;

namespace BraroLio.Settlements.Model;

public class SettlementCaseIds
{
  public string? BILLING_PERIOD { get; set; }

  [Format("dd/MM/yyyy")]
  public DateTime? BP_START { get; set; }

  [Format("dd/MM/yyyy")]
  public DateTime? BP_END { get; set; }
  public int? PRELIMINARY_CASE_ID { get; set; }
  public int? FINAL_CASE_ID { get; set; }
  public int? WEEK_20_CASE_ID { get; set; }
  public int? WEEK_30_CASE_ID { get; set; }
  public int? LATEST_CASE_ID { get; set; }
}
