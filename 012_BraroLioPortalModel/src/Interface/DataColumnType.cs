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

        // Other names callers use for the members above. They stand last, in this order, so that a
        // value prints under its own member name.
        TotalGeneration = Generation,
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
        RealPowerDemand = DemandKva,
    }
}
