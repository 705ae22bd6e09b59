using System.Collections.Generic;

namespace BraroLio.Portal.Client.Constants;

/// <summary>
/// A static class that encapsulates various option lists used in address selection,
/// specifying unit types, floor types, street types, and street suffixes.
/// It also implicitly references state options for users to choose their state.
/// </summary>
public static class AddressSelection
{
    /// <summary>
    /// Holds a list of common unit type options for selecting types of units in a building or complex.
    /// </summary>
    public static readonly List<string> UnitTypeOptionList =
    [
        "ANT", "APT", "ATM", "BBQ", "BLCK", "BTSD", "BLDG", "BNGW", "CAGE", "CARP", "CARS", "CLUB",
        "COOL", "CTGE", "DUP", "F", "FY", "GRGE", "HALL", "HSE", "KSK",
        "LBBY", "LOFT", "LOT", "LSE", "MSNT", "MB", "OFF", "PTHS", "REAR", "RESV", "RM", "SE", "SEC", "SHED", "SHOP", "SHRM", "SIGN", "SITE",
        "SL", "STOR", "STR", "STU", "SUBS", "TNCY", "TNHS", "TWR", "U", "VLLA", "VLT", "WARD", "WE", "WKSH"
    ];

    /// <summary>
    /// Holds a list of floor type options that can be selected for a building.
    /// </summary>
    public static readonly List<string> FloorTypeOptionList =
    [
        "B", "FL", "G", "L", "LB", "LG", "M", "OD", "P", "UG", "RT", "SB"
    ];

    /// <summary>
    /// Contains a list of street type options for defining the type of street within an address.
    /// </summary>
    public static readonly List<string> StreetTypeOptionList =
    [
        "ACCS", "ALLY", "ALWY", "AMBL", "ANCG", "APP", "ARC", "ART", "AVE", "BASN", "BAY", "BCH", "BEND", "BLK", "BVD", "BOWL", "BRCE",
        "BRAE", "BRK", "BDGE", "BDWY", "BROW", "BYPA", "BYWY", "CAUS", "CRSE", "CTR", "CNWY", "CH", "CIR", "CLT", "CCT", "CRCS", "CL",
        "CLDE", "CMMN", "CON", "CPS", "CNR", "CSO", "CT", "CTYD", "COVE", "CRES", "CRST", "CRSS", "CRSG", "CRD", "COWY", "CUWY", "CDS",
        "CTTG", "DALE", "DELL", "DEVN", "DIP", "DSTR", "DR", "DRWY", "EDGE", "ELB", "END", "ENT", "ESP", "EST", "EXP",
        "EXTN", "FAWY", "FTRK", "FITR", "FLAT", "FOLW", "FTWY", "FSHR", "FORM", "FWY", "FRNT", "FRTG", "GAP", "GDN", "GDNS", "GTE", "GTES",
        "GTWY", "GLD", "GLEN", "GRA", "GRN", "GRND", "GR", "GLY", "HETH", "HTS", "HRD", "HUB", "HWY", "HILL", "INTG", "INTN", "ISLD",
        "JNC", "KEY", "LDG", "LANE", "LNWY", "LEES", "LINE", "LINK", "LT", "LKT", "LOOP", "LWR", "MALL", "MNDR", "MEW", "MEWS", "MWY",
        "MT", "NOOK", "OTLK", "PDE", "PARK", "PKLD", "PKWY", "PART", "PASS", "PATH", "PHWY", "PIAZ", "PL", "PLAT", "PLZA", "PKT", "PNT",
        "PORT", "PROM", "PRST", "PSGE", "QUAD", "QDGL", "QDRT", "QY", "QYS", "RMBL", "RAMP", "RNGE", "RCH", "RES", "REST", "RTT", "RIDE",
        "RDGE", "RGWY", "ROWY", "RING", "RISE", "RVR", "RVWY", "RVRA", "RD", "RDS", "RDSD", "RDWY", "RNDE", "RSBL", "RTY", "RND", "RTE",
        "RTRN", "ROW", "RUE", "RUN", "SWY", "SDNG", "SLPE", "SND", "SPUR", "SQ", "STRS", "SHWY", "STPS", "STRA", "ST",
        "STRP", "SBWY", "TARN", "TCE", "THOR", "TLWY", "TOP", "TOR", "TWRS", "TRK", "TRL", "TRLR", "TRI", "TKWY", "TURN", "UPAS",
        "UPR", "VALE", "VDCT", "VIEW", "VLL", "VLLS", "VSTA", "WADE", "WALK", "WKWY", "WAY", "WHRF", "WOOD", "WTRS", "WYND", "YARD",

        "ACRE", "ARTL", "BA", "BANK", "BRAN", "BRET", "BVDE", "BWLK", "CLR", "CNCD", "CNN", "CRF", "CRK", "CUT", "DASH", "DENE", "DIV",
        "DOCK", "DOM", "DOWN", "DWNS", "ESMT", "FBRK", "FK", "FLNE", "FLTS", "FORD", "HLLW", "HRBR", "HVN", "INLT", "KEYS", "KNOL", "LADR",
        "LEAD", "LEDR", "LYNN", "MANR", "MART", "MEAD", "MILE", "NTH", "NULL", "OTLT", "OVAL", "PLMS", "PRDS", "PREC", "PSLA", "REEF", "ROWE",
        "RSNG", "SHUN", "SKLN", "STAI", "STH", "STRT", "THRU", "TMWY", "TUNL", "TVSE", "VLGE", "VLLY", "VUE", "VWS", "WDS", "WTWY"
    ];

    /// <summary>
    /// Contains a list of two-letter suffix options that can be appended to a street type to further define the street within an address.
    /// </summary>
    public static readonly List<string> StreetSuffixOptionList =
    [
        "CN", "DE", "E" ,"EX" ,"IN" ,"LR" ,"ML" ,"N" ,"NE" ,"NW" ,"OF" ,"ON" ,"OP" ,"OT" ,"S" ,"SE" ,"SW" ,"UP" ,"W"
    ];
    
    
    /// <summary>
    /// Contains a list of abbreviated state options for Australian states and territories.
    /// </summary>
    public static readonly List<string> StateOptionList =
    [
        "AAT" ,"ACT", "NSW" ,"NT" ,"QLD" ,"SA", "TAS", "VIC", "WA"
    ];
}
