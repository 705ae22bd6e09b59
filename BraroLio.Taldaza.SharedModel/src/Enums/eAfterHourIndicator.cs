/*
 * Three-state flag where 0 means No; Unknown is a separate value.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eAfterHourIndicator
{
    No = 0,
    Yes = 1,
    Unknown = 2,
}
