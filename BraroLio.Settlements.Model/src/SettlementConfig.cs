/*
 * Holds one site's participant, date, MDP, TNI and meter type. The strings have no initializer and
 * start null.
 */
using System;
namespace BraroLio.Settlements.Model;

public class SettlementConfig
{
  public string Site { get; set; }
  public string ParticipantCode { get; set; }
  public DateTime Date { get; set; }
  public string MDP { get; set; }
  public string TNI { get; set; }
  public string MeterTypeCode { get; set; }
}
