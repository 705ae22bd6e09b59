using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// Quality codes are spaced out rather than consecutive, so the numbers are stored or exchanged
    /// values and must not be renumbered; new codes fit into the gaps.
    /// </summary>
    public enum ReadQuality
    {
        /// <summary>
        /// value Actual 0 for representing an actual meter read
        /// </summary>
        Actual = 0,
        /// <summary>
        /// value NULL 5 for representing a null meter read
        /// </summary>
        Null = 5,
        /// <summary>
        /// value FinalSub 10 for representing a substituted value 
        /// </summary>
        FinalSub = 10,
        /// <summary>
        /// value Sub 100 for representing a substituted value 
        /// </summary>
        Sub = 100,
        /// <summary>
        /// value Int_sub 110 for internal final substitution 
        /// </summary>
        InternalSub = 110,
        /// <summary>
        /// value Estimated 200 for estimated MR 
        /// </summary>
        Estimated = 200,
        /// <summary>
        /// value Int_est 210 for internal estimated 
        /// </summary>
        InternalEstimate = 210,
        /// <summary>
        /// value Nonbillable 220 for non-billable MR 
        /// </summary> 
        NonBillable = 220,
        /// <summary>
        /// value Missing 250 for missing MR 
        /// </summary>
        Missing = 250,
        /// <summary>
        /// value Error 255 for errors
        /// </summary>
        Error = 255
    }

    /// <summary>
    /// Zero is the default for an unset field, so a read with no kind given is treated as an
    /// interval read.
    /// </summary>
    public enum MeterReadType
    {
        IntervalMeterRead = 0,
        CumulativeMeterRead = 1
    }

    /// <summary>
    /// Only the first member has an explicit value, so every later value depends on its position;
    /// inserting or reordering a member shifts the stored numbers of all members after it.
    /// </summary>
    public enum MeterChannelType
    {
        ActiveEnergyImport = 0,
        ActiveEnergyExport,
        ReactiveEnergyImport,
        ReactiveEnergyExport,
        ApparentEnergyImport,
        ApparentEnergyExport,

        ActivePowerImport,
        ActivePowerExport,
        ReactivePowerImport,
        ReactivePowerExport,
        ApparentPowerImport,
        ApparentPowerExport,

        Voltage,
        Current,
        Frequency,

        PowerFactor,
        PowerFactorImport,
        PowerFactorExport,
        PowerFactorLagging,
        PowerFactorLeading,
        PowerFactorLaggingImport,
        PowerFactorLaggingExport,
        PowerFactorLeadingImport,
        PowerFactorLeadingExport,

        /// <summary>
        /// Unknown is pinned at 255 so that growth of the implicit sequence above can never reach
        /// it.
        /// </summary>
        Unknown = 255
    }

    /// <summary>
    /// Units are numbered explicitly, so new units should take the next free number before Unknown
    /// rather than being placed by meaning.
    /// </summary>
    public enum MeterDataUnit
    {
        /// <summary>
        /// NEM12 Energy units kWh kilowatt hours
        /// </summary>
        kWh = 0,
        /// <summary>
        /// NEM12 Energy units Wh watt hours
        /// </summary>
        Wh = 1,
        /// <summary>
        /// NEM12 Energy units MWh megawatt hours
        /// </summary>
        MWh = 2,
        /// <summary>
        /// NEM12 Power units MW megawatts
        /// </summary>
        MW = 3,
        /// <summary>
        /// NEM12 Reactive energy units kVArh kilo volt amps reactive hours
        /// </summary>
        kVArh = 4,
        /// <summary>
        /// NEM12 Reactive energy units VArh volt amps reactive hours
        /// </summary>
        VArh = 5,
        /// <summary>
        /// NEM12 Reactive energy units MVArh mega volt amps reactive hours
        /// </summary>
        MVArh = 6,
        /// <summary>
        /// NEM12 Apparent energy units MVAh mega volt amperes hours
        /// </summary>
        MVAh = 7,
        /// <summary>
        /// NEM12 Apparent energy units kVAh kilo volt amperes hours,
        /// </summary> 
        kVAh = 8,
        /// <summary>
        /// NEM12 Apparent energy units VAh volt amperes hours
        /// </summary>
        VAh = 9,
        /// <summary>
        /// NEM12 Reactive power units kVAr kilo volt amps reactive
        /// </summary>
        kVAr = 10,
        /// <summary>
        /// NEM12 Reactive power units VAr volt amps reactive
        /// </summary>
        VAr = 11,
        /// <summary>
        /// NEM12 Reactive power units MVAr mega volt amps reactive
        /// </summary>
        MVAr = 12,
        /// <summary>
        /// NEM12 Apparent power units MVA mega volt amps
        /// </summary>
        MVA = 13,
        /// <summary>
        /// NEM12 Apparent power units kVA kilo volt amps
        /// </summary>
        kVA = 14,
        /// <summary>
        /// NEM12 Power units kW kilowatts
        /// </summary>
        kW = 15,
        /// <summary>
        /// NEM12 VA units VA volt amps
        /// </summary>
        VA = 16,
        /// <summary>
        /// NEM12 Voltage units kV kilovolts
        /// </summary>
        kV = 17,
        /// <summary>
        /// The values from V onward carry no unit description, but their numbers are still fixed
        /// and must stay as they are.
        /// </summary>
        V = 18,
        kA = 19,
        A = 20,
        Hz = 21,
        PF = 22,
        W = 23,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 255
    }

    /// <summary>
    /// Numbering starts at 1, so a default zero value matches no named day type and can flag an
    /// unset field.
    /// </summary>
    public enum eTouDayType
    {
        Crit = 1,
        MonFri = 2,
        Sat = 3,
        SunHol = 4,
    }

}
