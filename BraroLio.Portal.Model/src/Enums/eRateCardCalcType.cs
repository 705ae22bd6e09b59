/*
 * Calculation kinds implicitly numbered from CalculateLineItem (0) to VicConcessionControlledLoad
 * (14). Other sits apart at 9999, so inserting a member renumbers those after it but never changes
 * Other.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum eRateCardCalcType
    {
        CalculateLineItem,
        Co2Calc,
        CombineItems,
        DemandKVA,
        DemandKW,
        ElecEnvironmentalCert,
        EnergyElectricityKwH,
        FixedCharge,
        MeterCharges,
        PaymentProcessingFee,
        PercentageBasedConcession,
        PeriodBasedConcession,
        QldConcessionBalance,
        UFECharge,
        VicConcessionControlledLoad,
        Other = 9999
    }
}
