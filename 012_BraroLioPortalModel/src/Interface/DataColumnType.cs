namespace BraroLio.Portal.Model.Interface
{
    public enum DataColumnType
    {
        /// <summary>
        /// Implicit numbering from 0 across all three groups; inserting a member shifts every later
        /// value.
        /// </summary>
        Consumption = 0,
        TotalUsage = Consumption,
        Generation,
        TotalGeneration = Generation,
        NetPower,
        PowerFactor,
        Voltage,
        Voltage1 = Voltage,
        Current,
        Frequency,
        DemandKva,
        RealPowerDemand = DemandKva,
        DemandKw,
        Dollars,
        Temperature,
        CO2Emission,
        Co2 = CO2Emission,
        Water,
        Gas,

        /// <summary>
        /// This group continues numbering from the measurement group above.
        /// </summary>
        CheckSum,
        ReadingDateTime,
        ReadTimeStamp = ReadingDateTime,
        ReadTime = ReadingDateTime,
        timestamp = ReadingDateTime,
        Channel,
        Meter,
        ChannelType,
        TimeOfUse,
        TariffSegment = TimeOfUse,
        Tou = TimeOfUse,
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
        QualityCode = Quality,
        ReadQuality = Quality,
        General,
        Interval,
        Q_Peak,
        ExportActiveEnergy,
        ImportActiveEnergy,
        TotalActivePowerCalc,
        LoadProfileStatus,
        PeakKwDailyAll,
        EstimationReason,
        KwhAll,
        Main,
        GeneralPurposeA,
        GeneralPurposeD,
    }
}
