/*
 * Reports the progress of a file request as a whole, together with the status of each of its
 * items. Strings start empty and the item list starts empty.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.FileRequests;

public class FileRequestItemStatusModel
{
    public int FileRequestItemId { get; set; }
    public FileDownloadStatus Status { get; set; }
    public int TimeEstimatedSeconds { get; set; }
    public string FilePath { get; set; } = string.Empty;
}

public class FileRequestStatusModel
{
    public int FileRequestId { get; set; }
    public FileDownloadStatus Status { get; set; }
    public double TimeEstimation { get; set; }
    public double CompletedPercentage { get; set; }
    public int TotalCompletedFile { get; set; }
    public string FilePath { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Because the list is initialised, consumers can enumerate it before any items are added.
    /// </summary>
    public List<FileRequestItemStatusModel> FileRequestItems { get; set; } = [];
    public string DownloadToken { get; set; } = string.Empty;
}
