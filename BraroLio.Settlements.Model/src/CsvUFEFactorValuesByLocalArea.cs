/*
 * One row of UFE factor values for a local area. It is keyed by settlement type, case, date,
 * interval and sequence number. Period holds per-period decimals and starts as an empty array.
 */
namespace BraroLio.Settlements.Model;

public class CsvUFEFactorValuesByLocalArea
{
    public string SettlementType { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public DateTime SettlementDate { get; set; }
    public DateTime CreationDT { get; set; }
    public int Interval { get; set; }
    public int SeqNo { get; set; }
    public string LocalArea { get; set; } = string.Empty;
    public decimal[] Period { get; set; } = Array.Empty<decimal>();
}
