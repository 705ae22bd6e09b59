/*
 * Data row for one numbered charge group, holding ex-GST, GST and inc-GST decimal amounts in three
 * sets: base, revision and total.
 */
namespace BraroLio.Settlements.FrontEnd.Dtos;

public class ChargeSummary
{
    public int Num { get; set; }
    public string? ChargeGroupName { get; set; }
    public decimal ExGst { get; set; }
    public decimal Gst { get; set; }
    public decimal IncGst { get; set; }
    public decimal RevisionExGst { get; set; }
    public decimal RevisionGst { get; set; }
    public decimal RevisionInGst { get; set; }
    public decimal TotalExGst { get; set; }
    public decimal TotalGst { get; set; }
    public decimal TotalIncGst { get; set; }
}
