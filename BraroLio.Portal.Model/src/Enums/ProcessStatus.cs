/*
 * Processing states 0 to 5; NotProcessed (0) is the default.
 */
namespace BraroLio.Portal.Model.Enums;

public enum ProcessStatus
{
    NotProcessed = 0,
    InProgress,
    UnderThresholdNotAuth,
    UnderThresholdAuth,
    OverThresholdNotAuth,
    OverThresholdAuth,
}
