using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines the template for a request to create a new <see cref="FileDownloadRequest"/>.
/// </summary>
public class FileDownloadRequestBase
{
    /// <summary>
    /// No Cache : re-Request forcefully
    /// </summary>
    public bool NoCache { get; set; }
    /// <summary>
    /// Only validates the request and does not write requests to db and files
    /// </summary>
    public bool ValidateOnly { get; set; }
}
/// <summary>
/// Defines a request to create a new <see cref="FileDownloadRequest"/> and can be consumed by the UI layer
/// </summary>
public class FileDownloadRequestCreateDto : FileDownloadRequestBase
{
    /// <summary>
    /// From Date for file requested
    /// </summary>
    public DateTime FromDate { get; set; }
    /// <summary>
    /// To Date for file requested
    /// </summary>
    public DateTime ToDate { get; set; }
    /// <summary>
    /// Key-Value additional properties
    /// </summary>
    public Dictionary<string, object>? AdditionalProperties { get; set; }
}
/// <summary>
/// Defines a request to create a new <see cref="FileDownloadRequest"/> and can be consumed by the DB layer
/// </summary>
/// <typeparam name="T"></typeparam>
public class FileDownloadRequestCreateExtendedDto<T> where T:FileDownloadRequestBase
{
    /// <summary>
    /// Properties input by the Client
    /// </summary>
    public T Request { get; set; }
    /// <summary>
    /// the Id of the request
    /// </summary>
    public int FileDownloadRequestId { get; set; }
    /// <summary>
    /// the RequestType
    /// </summary>
    public FileRequestType RequestType { get; set; }
    /// <summary>
    /// The entity type
    /// </summary>
    public FileDownloadEntityType EntityType { get; set; }
    /// <summary>
    /// associated account number
    /// </summary>
    public string AccountNumber { get; set; } = string.Empty;
    /// <summary>
    /// the user Id
    /// </summary>
    public int UserId { get; set; }
    /// <summary>
    /// the account Id
    /// </summary>
    public int? AccountId { get; set; }
    /// <summary>
    /// the organistaion Id
    /// </summary>
    public int OrgId { get; set; } 
}
