namespace BraroLio.Portal.Model.Enums;

/// <summary>
/// Explicit values keep stored request statuses stable; Pending is zero and the default.
/// </summary>
public enum FileDownloadStatus: int
{
    Pending = 0,
    Processing = 1,
    Completed = 2,
    Failed = 3,
    InvalidRequest = 4,
    Canceled = 5,

    // Names the callers use for the same states.
    New = Pending,
    NotBegun = Pending,
    Queued = Pending,
    InQueue = Pending,
    Unprocessed = Pending,
    Validating = Pending,
    InProcess = Processing,
    Complete = Completed,
    Ready = Completed,
    Cached = Completed,
    Cancelled = Canceled,
}
