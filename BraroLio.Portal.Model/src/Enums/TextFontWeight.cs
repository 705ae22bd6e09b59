/*
 * Font weights from Light (0) to ExtraBold (5); Semibold and Main_600 alias SemiBold (3).
 */
namespace BraroLio.Portal.Model.Enums;

public enum TextFontWeight
{
    Light,
    Regular,
    Medium,
    SemiBold,
    Bold,
    ExtraBold,

    Semibold = SemiBold,
    Main_600 = SemiBold,
    Strong = Bold,
    Bolder = ExtraBold
}
