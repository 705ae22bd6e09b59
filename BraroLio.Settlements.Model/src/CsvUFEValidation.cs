/*
 * Same shape as the UFE factor row plus a DataType column. It holds one row of per-period decimal
 * values for a local area. Period starts as an empty array.
 */
namespace BraroLio.Settlements.Model;

public class CsvUFEValidation
{
    public string SettlementType { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public DateTime SettlementDate { get; set; }
    public DateTime CreationDT { get; set; }
    public int Interval { get; set; }
    public int SeqNo { get; set; }
    public string LocalArea { get; set; } = string.Empty;
    public string DataType { get; set; } = string.Empty;

    public decimal[] Period { get; set; } = Array.Empty<decimal>();
}
