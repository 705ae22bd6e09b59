namespace BraroLio.Portal.Model.Interface
{
    public enum DataColumnType
    {
        /// <summary>
        /// Implicit numbering from 0 across all three groups; inserting a member shifts every later
        /// value.
        /// </summary>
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
        /// This group continues numbering from the measurement group above.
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

        /// <summary>
        /// This group continues numbering from the group above.
        /// </summary>
        Year,
        Month,
        Week,
        Day,
        Period,
        Time,
        Quality,
        General,
        Interval,
        ReadTimeStamp,
        ReadTime,
        TotalUsage,
        TotalGeneration,
        TariffSegment,
        RealPowerDemand,
        QualityCode,
        ReadQuality,
        Q_Peak,
        timestamp,
        ExportActiveEnergy,
        ImportActiveEnergy,
        TotalActivePowerCalc,
        Co2,
        Voltage1,
        LoadProfileStatus,
        PeakKwDailyAll,
        EstimationReason,
        KwhAll,
        Main,
        GeneralPurposeA,
        GeneralPurposeD,
        Tou,
    }
}
