/*
 * Jurisdiction codes from 1001, each carrying a Description attribute that code reads through
 * reflection; the Unkown description repeats its member name exactly.
 */
using System.ComponentModel;

namespace BraroLio.Taldaza.SharedModel.Enums;

public enum eTaldazaJurisdictionCode
{
    [Description("NSW")]
    NSW = 1001,
    [Description("QLD")]
    QLD = 1002,
    [Description("ACT")]
    ACT = 1003,
    [Description("VIC")]
    VIC = 1004,
    [Description("SA")]
    SA = 1005,
    [Description("Unkown")]
    Unkown = 9999,
}
