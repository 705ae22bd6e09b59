/*
 * Level-two daily meter data for one NMI under a TNI. It holds net gross pool kWh, meter type and
 * agent for a participant and case. SettlementDate uses day-first dd/MM/yyyy text.
 * MeterDataEstimated holds a single character.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class Lvl2NmiMeterDayData
{
    public int MarketTransactionRegisterId { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime SettlementDate { get; set; }
    public int SettlementCase { get; set; }
    public string Participantcode { get; set; } = string.Empty;
    public string Tni { get; set; } = string.Empty;
    public string Nmi { get; set; } = string.Empty;

    [Format("dd/MM/yyyy HH:mm:ss")]
    public char MeterDataEstimated { get; set; }
    public string MeterTypeCode { get; set; } = string.Empty;
    public decimal NetGrossPoolkWh { get; set; }
    public string MeterDataAgent { get; set; } = string.Empty;
}
