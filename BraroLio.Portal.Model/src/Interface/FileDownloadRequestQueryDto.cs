using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// defines request by caller in client
/// </summary>
public class FileDownloadRequestQueryDto : QueryRequest
{
    /// <summary>
    /// gets or sets the type of the request to filter.
    /// </summary>
    public FileRequestType? RequestType { get; set; }
    /// <summary>
    /// gets or sets Account number for which the request is made
    /// </summary>
    public string AccountNumber { get; set; } = string.Empty;
}
/// <summary>
/// defines request by caller in client
/// </summary>
public class FileDownloadRequestItemDto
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
    /// Only validates the request
    /// </summary>
    public bool ValidateOnly { get; set; }
    /// <summary>
    /// Status of the request
    /// </summary>
    public FileDownloadStatus Status { get; set; }
    /// <summary>
    /// the RequestType
    /// </summary>
    public FileRequestType RequestType { get; set; }
}
