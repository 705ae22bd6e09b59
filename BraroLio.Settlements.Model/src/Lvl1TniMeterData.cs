/*
 * Level-one meter data row for one TNI and settlement period. It gives net gross pool kWh for a
 * participant, meter type and agent. Its MarketTransactionRegisterId matches the field of that
 * name on MarketTransactionRegister.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;
public class Lvl1TniMeterData
{
    public int MarketTransactionRegisterId { get; set; }

    /// <summary>
    /// CsvHelper reads and writes this date day-first, as dd/MM/yyyy, with no time part.
    /// </summary>
    [Format("dd/MM/yyyy")]
    public DateTime SettlementDate { get; set; }
    public string SettlementStatus { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public int PeriodId { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public string Tni { get; set; } = string.Empty;
    public string MeterTypeCode { get; set; } = string.Empty;
    public decimal NetGrossPoolkWh { get; set; }
    public string MeterDataAgent { get; set; } = string.Empty;
}
