/*
 * File download request states with many aliases. Only six distinct values, 0 to 5, exist, so
 * Queued, Validating and New all equal Pending.
 */
namespace BraroLio.Portal.Model.Enums;

public enum FileDownloadStatus: int
{
    Pending = 0,
    New = Pending,
    NotBegun = Pending,
    Queued = Pending,
    InQueue = Pending,
    Unprocessed = Pending,
    Validating = Pending,
    Processing = 1,
    InProcess = Processing,
    Completed = 2,
    Complete = Completed,
    Ready = Completed,
    Cached = Completed,
    Failed = 3,
    InvalidRequest = 4,
    Canceled = 5,
    Cancelled = Canceled,
}
