/*
 * One finance row for a participant's settlement case, broken down by state, network, meter type
 * and profile type, with an account code. It carries the same seven amounts three times:
 * unprefixed, Rev-prefixed and Total-prefixed. The seven are two volumes, ex-GST, GST, inc-GST,
 * fixed total cost and swap amount.
 */
namespace BraroLio.Settlements.Model.Entities;

public class CaseFinanceDetails
{
    public int CaseFinanceDetailsId { get; set; }
    public int SettlementCase { get; set; }
    public int ParticipantId { get; set; }
    public string State { get; set; } = string.Empty;
    public string Network { get; set; } = string.Empty;
    public string MeterType { get; set; } = string.Empty;
    public string ProfileType { get; set; } = string.Empty;
    public decimal TniVolumneMwh { get; set; }
    public decimal RrnVolumeMwh { get; set; }
    public decimal ExtGst { get; set; }
    public decimal Gst { get; set; }
    public decimal IncGst { get; set; }
    public decimal FixedTotalCost { get; set; }
    public decimal SwapAmount { get; set; }
    public decimal RevTniVolumneMwh { get; set; }
    public decimal RevRrnVolumeMwh { get; set; }
    public decimal RevExtGst { get; set; }
    public decimal RevGst { get; set; }
    public decimal RevIncGst { get; set; }
    public decimal RevFixedTotalCost { get; set; }
    public decimal RevSwapAmount { get; set; }
    /// <summary>
    /// The Total group is stored like any other property; this class does not derive it from the
    /// unprefixed and Rev groups.
    /// </summary>
    public decimal TotalTniVolumneMwh { get; set; }
    public decimal TotalRrnVolumeMwh { get; set; }
    public decimal TotalExtGst { get; set; }
    public decimal TotalGst { get; set; }
    public decimal TotalIncGst { get; set; }
    public decimal TotalFixedTotalCost { get; set; }
    public decimal TotalSwapAmount { get; set; }
    public string AccountCode { get; set; } = string.Empty;
}
