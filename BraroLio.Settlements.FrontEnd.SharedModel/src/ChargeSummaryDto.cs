/*
 * Holds one charge group's amounts ex GST, GST and inc GST for the base, revision and total
 * figures; nothing here computes one from another.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;
public class ChargeSummaryDto
{
    public int Num { get; set; }
    public string ChargeGroupName { get; set; } = null!;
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
