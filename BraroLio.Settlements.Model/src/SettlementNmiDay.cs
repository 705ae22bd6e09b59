/*
 * Gathers one NMI's settlement figures for a single date and case: identifying codes, region and
 * area, plus per-slot Ufe and RRP arrays next to single values.
 */
using System;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Settlements.Model;

public class SettlementNmiDay
{
  public int MarketTransactionRegisterId { get; set; }
  public DateTime SettlementDate { get; set; }
  public int CaseId { get; set; }
  public string Tni { get; set; } = string.Empty;
  public string Nmi { get; set; } = string.Empty;
  public string MeterTypeCode { get; set; } = string.Empty;
  public string MeterDataAgent { get; set; } = string.Empty;
  public string ParticipantName { get; set; } = string.Empty;
  public string RegionId { get; set; } = string.Empty;
  public string Area { get; set; } = string.Empty;
  /// <summary>
  /// Both arrays start with 288 zeroed slots, so reading any index below 288 returns zero rather
  /// than failing. Assigning a new array can change that length.
  /// </summary>
  public decimal[] Ufe { get; set; } = new decimal[288];
  public decimal Ufef { get; set; }
  public int SettlementCase { get; set; }
  public int ParticipantId { get; set; }
  public bool MeterDataEstimated { get; set; }
  public decimal[] RRP { get; set; } = new decimal[288];
  public decimal NetGrossPoolkWh { get; set; }
  public DateTime LastChangedUtc { get; set; }
  public int RunNo { get; set; }
  public decimal TlfValue { get; set; }
}
