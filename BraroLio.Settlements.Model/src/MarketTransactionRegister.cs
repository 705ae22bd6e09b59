/*
 * Register entry for a market transaction for one participant and settlement case over a date
 * range. It carries the transaction id, type, settlement status and two block numbers. The meter
 * data row classes carry a field of the same name as MarketTransactionRegisterId.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

public class MarketTransactionRegister
{
    public int MarketTransactionRegisterId { get; set; }

    public int SettlementCase { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;

    [Format("dd/MM/yyyy")]
    public DateTime FromDate { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime ToDate { get; set; }

    public string TransactionId { get; set; } = string.Empty;
    public string TransactionType { get; set; } = string.Empty;
    public string SettlementStatus { get; set; } = string.Empty;

    public int TotalBlockNumber { get; set; }
    public int CurrentBlockNumber { get; set; }

    /// <summary>
    /// Parsed with a time of day, also day-first. FromDate and ToDate above are date-only.
    /// </summary>
    [Format("dd/MM/yyyy HH:mm:ss")]
    public DateTime CreatedDateTimeUtc { get; set; }
}
