using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// stores the status of the file requested
/// </summary>
public class FileDownloadRequestDataDto
{
    /// <summary>
    /// gets or sets the Id of the request
    /// </summary>
    public int FileDownloadRequestId { get; set; }
    /// <summary>
    /// gets or sets associated account number
    /// </summary>
    public string AccountNumber { get; set; } = string.Empty;
    /// <summary>
    /// From Date for file requested
    /// </summary>
    public DateTime FromDate { get; set; }
    /// <summary>
    /// To Date for file requested
    /// </summary>
    public DateTime ToDate { get; set; }
    /// <summary>
    /// No Cache : re-Request forcefully
    /// </summary>
    public bool NoCache { get; set; }
    /// <summary>
    /// the valid request flag
    /// </summary>
    public bool ValidRequest { get; set; }
    /// <summary>
    /// the error message if any for input validation
    /// </summary>
    public string? ErrorMessage { get; set; }
    /// <summary>
    /// stores estimated time of completion in seconds
    /// </summary>
    public int TimeEstimatedSeconds { get; set; }
    /// <summary>
    /// file metadata stored as linked list
    /// </summary>
    public FileDownLoadRequestFileItem File { get; set; } = new FileDownLoadRequestFileItem();
}
/// <summary>
/// file metadata stored as linked list
/// node: downloadable file -> model file
/// parent and children represented as a file system
/// </summary>
public class FileDownLoadRequestFileItem
{
    /// <summary>
    /// stores file generation status
    /// </summary>
    public FileDownloadStatus FileDownloadStatus { get; set; }
    /// <summary>
    /// stores File Id
    /// </summary>
    public int? FileId { get; set; }
    /// <summary>
    /// stores File Download Link
    /// </summary>
    public string? Link { get; set; }
    /// <summary>
    /// stores Error Flag
    /// </summary>
    public string? ErrorMessage { get; set; }
    /// <summary>
    /// stores the filename
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// used when file is zip creates a sub list of all the files included
    /// </summary>
    public List<FileDownLoadRequestFileItem> Children { get; set; } = new List<FileDownLoadRequestFileItem>();
}
