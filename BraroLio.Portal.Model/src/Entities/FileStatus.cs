namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Status of file processing
/// </summary>
public enum FileStatus
{
    /// <summary>
    /// Values start at NotStarted = 0, so a default value reads as not started.
    /// </summary>
    NotStarted,
    InProgress,
    Completed,
    Error
}
