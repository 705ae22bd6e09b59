/*
 * One charge of a case within a numbered, named charge group. Amounts come as ex-GST, GST and
 * inc-GST sets, grouped by name prefix: the base charge, R1 current, previous and delta, R2
 * current, previous and delta, a revision set and a total set. Every amount is a plain settable
 * decimal, and none is derived from another inside this class.
 */
namespace BraroLio.Settlements.Model.Entities;

public class Charge
{
    public int ChargeId { get; set; }

    public int CaseId { get; set; }

    public int ChargeGroupNumber { get; set; }

    public string ChargeGroupName { get; set; } = string.Empty;

    public string ChargeType { get; set; } = string.Empty;

    public string ChargeDescription { get; set; } = string.Empty;

    public decimal ChargeAmountExGst { get; set; }

    public decimal ChargeAmountGst { get; set; }

    public decimal ChargeAmountIncGst { get; set; }

    public decimal R1AmountExGst { get; set; }

    public decimal RTChargeAmountGst { get; set; }

    public decimal R1ChargeAmountIncGst { get; set; }

    public decimal R1FinalPrevAmountExGst { get; set; }

    public decimal R1FinalPrevChargeAmountGst { get; set; }

    public decimal R1FinalPrevChargeAmountIncGst { get; set; }

    /// <summary>
    /// Each delta is stored as set; it is not computed from the current and previous fields.
    /// </summary>
    public decimal R1DeltaAmountExGst { get; set; }

    public decimal R1DeltaAmountGst { get; set; }

    public decimal R1DeltaAmountIncGst { get; set; }

    public decimal R2AmountExGst { get; set; }

    public decimal R2ChargeAmountGst { get; set; }

    public decimal R2ChargeAmountIncGst { get; set; }

    public decimal R2R1PrevAmountExGst { get; set; }

    public decimal R2R1PrevChargeAmountGst { get; set; }

    public decimal R2R1PrevChargeAmountIncGst { get; set; }

    public decimal R2DeltaAmountExGst { get; set; }

    public decimal R2DeltaAmountGst { get; set; }

    public decimal R2DeltaAmountIncGst { get; set; }

    public decimal RevisionmAmountExGst { get; set; }

    public decimal RevisionChargeAmountGst { get; set; }

    public decimal RevisionChargeAmountIncGst { get; set; }

    public decimal TotalChargeAmountExGst { get; set; }

    public decimal TotalChargeAmountGst { get; set; }

    public decimal TotalChargeAmountIncGst { get; set; }
}
