/*
 * Dispute check states with gaps between values; NEW is 0, the default.
 */
namespace BraroLio.Taldaza.SharedModel.Enums ;

public enum eDisputeCheckStatus
{
    NEW = 0,
    PROCESSING = 1001,
    COMPLETE = 2001,
    IGNORED = 3001,
    ERROR = 9999,
}
