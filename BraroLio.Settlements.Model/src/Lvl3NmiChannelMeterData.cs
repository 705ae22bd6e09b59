/*
 * Level-three row for one NMI channel and period. It holds net gross pool kWh with a quality code.
 * Unlike the other meter levels it names the participant by numeric ParticipantId, not by code.
 * SettlementDate is day-first, dd/MM/yyyy.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class Lvl3NmiChannelMeterData
{
    public int MarketTransactionRegisterId { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime SettlementDate { get; set; }
    public string Nmi { get; set; } = string.Empty;
    public string Channel { get; set; } = string.Empty;
    public int PeriodId { get; set; }
    public string Quality { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public int ParticipantId { get; set; }
    public decimal NetGrossPoolKWh { get; set; }
}
