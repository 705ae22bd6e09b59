/*
 * Explicit codes for the kinds of settlement exception, covering configuration, site, meter-type
 * and meter-data problems.
 */
namespace BraroLio.Settlements.Model
{
    // settlement exceptions
    public enum SettlementExceptionType
    {
        /// <summary>
        /// None is 0, the default for an unset value, and the codes run without gaps up to 16.
        /// </summary>
        None=0,
        MissingConfiguration=1,
        TniMismatch=2,
        NotActiveSite=3,
        FrmpInvalid=4,
        LrInvalid=5,
        MdpInvalid=6,
        BlankOrInvalidConfiguration=7,
        InvalidDlfCode=8,
        InvalidDlfValue=9,
        MissingMeterData=10,
        MixMeterTypes=11,
        MeterTypeMisMatch=12,
        DailyTotalMisMatch=13,
        MissingSettlementData=14,
        MissingMeterReads=15,
        InvalidMeterReads=16,
    }
}
