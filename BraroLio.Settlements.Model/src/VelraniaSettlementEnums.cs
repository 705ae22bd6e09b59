using System;

namespace BraroLio.Settlements.Model;

/// <summary>
/// Describes the read quality for velrania usage
/// simplifies the many ReaquestCode's
/// </summary>
public enum ReadQuality
{
    /// <summary>
    /// Explicit values keep stored quality codes fixed; the numbers rise from actual reads to
    /// missing reads and errors.
    /// </summary>
    Actual = 0,
    Null = 5,
    FinalSub = 10,
    Sub = 100,
    InternalSub = 110,
    Estimated = 200,
    InternalEstimate = 210,
    NonBillable = 220,
    Missing = 250,
    Error = 255
}


/// <summary>
/// kWh is 0, so an unset unit reads as kWh, not Unknown; Unknown is 255.
/// </summary>
public enum MeterDataUnit
{
    kWh = 0,
    Wh=1,
    MWh=2,
    MW = 3,
    kVArh =4,
    VArh = 5,
    MVArh =6,
    MVAh=7,
    kVAh=8,
    VAh=9,
    kVAr=10,
    VAr=11,
    MVAr =12,
    MVA=13,
    kVA=14,
    kW=15,
    VA=16,
    kV=17,
    V=18,
    kA=19,
    A=20,
    Hz=21,
    PF = 22,
    W=23,
    Unknown =255,
}

/// <summary>
/// used to denote importance
/// Can be OR'd (|) to combine (not additive)
/// </summary>
[Flags]
public enum MissingDataLevelOption
{
    /// <summary>
    /// Being zero, MeterLevel means no flag is set; HasFlag(MeterLevel) is true for every value.
    /// </summary>
    MeterLevel = 0,
    RegisterLevel = 1,
}

/// <summary>
/// Used to indicate importance
/// </summary>
public enum Importance
{
    /// <summary>
    /// Values rise with importance, from Low (0) to Key (3).
    /// </summary>
    Low = 0,
    Medium = 1,
    High = 2,
    Key = 3
}

/// <summary>
/// Describes the type of file being exported
/// </summary>
public enum FileExportType
{
    // global exports
    MarketDataExport = 0,
    /// <summary>
    /// Zero and one are global exports; the values from two up cover the other export types.
    /// </summary>
    EmmsDataExport = 1,

    SettlementDataExport = 2,
    SettlementMonthEndDataExport = 3,
    MeterDataExport = 4,
    MsatsDataExport = 5,
    TaldazaDataExport = 6
}

public enum CaseFileType
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a named file type.
    /// </summary>
    Settlement_Summary_SS = 1,
    Settlements_Reconciliation_SR = 2,
}

public enum DataChangeType
{
    None = 0,
    Add =1,
    Remove =2,
    Update =3
}
