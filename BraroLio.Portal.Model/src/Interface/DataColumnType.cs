/*
 * Column kinds implicitly numbered in three blank-line groups: Consumption (0) to Gas (13),
 * CheckSum (14) to MeterType (22), and Year (23) to KwhAll (38). The aliases at the end add names
 * only, not values.
 */
namespace BraroLio.Portal.Model.Interface
{
    public enum DataColumnType
    {
        Consumption = 0,
        Generation,
        NetPower,
        PowerFactor,
        Voltage,
        Current,
        Frequency,
        DemandKva,
        DemandKw,
        Dollars,
        Temperature,
        CO2Emission,
        Water,
        Gas,

        /// <summary>
        /// The count carries on across blank lines, so inserting a member anywhere above shifts
        /// every later value; aliases follow their base names.
        /// </summary>
        CheckSum,
        ReadingDateTime,
        Channel,
        Meter,
        ChannelType,
        TimeOfUse,
        Tariff,
        SubSite,
        MeterType,

        Year,
        Month,
        Week,
        Day,
        Period,
        Time,
        Quality,
        General,
        Interval,
        ExportActiveEnergy,
        ImportActiveEnergy,
        TotalActivePowerCalc,
        LoadProfileStatus,
        PeakKwDailyAll,
        EstimationReason,
        KwhAll,

        // Other names callers use for the members above. A value may print under any of its names.
        TotalGeneration = Generation,
        /// <summary>
        /// Enum.Parse on an alias returns the base member's value, so "timestamp" gives
        /// ReadingDateTime (15).
        /// </summary>
        TotalUsage = Consumption,
        Tou = TimeOfUse,
        ReadTimeStamp = ReadingDateTime,
        Voltage1 = Voltage,
        timestamp = ReadingDateTime,
        ReadTime = ReadingDateTime,
        TariffSegment = TimeOfUse,
        Co2 = CO2Emission,
        ReadQuality = Quality,
        QualityCode = Quality,
        /// <summary>
        /// RealPowerDemand and GeneralPurposeD both resolve to DemandKva (7), and Q_Peak resolves
        /// to TimeOfUse (19).
        /// </summary>
        RealPowerDemand = DemandKva,
        Q_Peak = TimeOfUse,
        Main = Consumption,
        GeneralPurposeA = Generation,
        GeneralPurposeD = DemandKva,
    }
}
