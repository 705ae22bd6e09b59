/*
 * Tracks a file download request for an org. It holds an optional account, user and existing file,
 * a date range, processing flags, an orchestration id and job status, timing, an error message and
 * a status. Requests form a tree through ParentFileRequestId and ChildRequests. The explicit
 * conversion flattens a request and its loaded Account and File into a FileDownloadRequestDataDto.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class FileRequestDownload
{
    public int FileRequestId { get; set; }

    public int OrgId
    {
        get;
        set;
    }

    public int? AccountId
    {
        get;
        set;
    }

    public int? UserId { get; set; }

    public int? FileId { get; set; }

    public bool FromExistingFile { get; set; }

    public string? ZipFilePath { get; set; }

    public string? AdditionalInformation { get; set; }

    public string? Name { get; set; }

    public int? ParentFileRequestId { get; set; }

    public string? OrchestrationId { get; set; }

    public string? OrchestrationJobStatus { get; set; }

    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public bool NoCache { get; set; }
    public bool ValidateOnly { get; set; }
    public bool DirectoryOnly { get; set; }
    public bool ZippedContainer { get; set; }
    public DateTime? Started { get; set; }
    public DateTime? LastUpdated { get; set; }
    /// <summary>
    /// Defaults to 12 unless the caller sets it.
    /// </summary>
    public int NumberOfParallel { get; set; } = 12;
    public int? TimeEstimatedSeconds { get; set; }
    public string? ErrorMessage { get; set; }

    public FileRequestType RequestType
    {
        get;
        set;
    }

    public FileDownloadStatus Status
    {
        get;
        set;
    }

    public virtual Account? Account
    {
        get;
        set;
    }

    public virtual PortalFile? File
    {
        get;
        set;
    }

    public virtual Org? Org
    {
        get;
        set;
    }

    public virtual FileRequestDownload? ParentFileRequest { get; set; }

    public virtual User? User { get; set; }

    /// <summary>
    /// Not virtual, unlike the other navigations here, and starts as an empty list, so children can
    /// be added to a new request directly.
    /// </summary>
    public List<FileRequestDownload> ChildRequests { get; set; } = new();

    /// <summary>
    /// Every nullable source is defaulted. A missing Account gives an empty account number, missing
    /// dates give DateTime.MinValue, a missing estimate gives 0, and a missing File gives a null
    /// Link. ValidRequest needs both a blank ErrorMessage and a status other than InvalidRequest:
    /// ErrorMessage "  " with any other status gives true, and any non-blank message gives false.
    /// ErrorMessage is copied to both the DTO and its file item.
    /// </summary>
    public static explicit operator FileDownloadRequestDataDto(FileRequestDownload x)
    {
        return new FileDownloadRequestDataDto
        {
            FileDownloadRequestId = x.FileRequestId,
            AccountNumber = x.Account?.AccountNumber ?? string.Empty,
            FromDate = x.FromDate ?? DateTime.MinValue,
            ToDate = x.ToDate ?? DateTime.MinValue,
            NoCache = x.NoCache,
            ValidRequest = string.IsNullOrWhiteSpace(x.ErrorMessage) &&
                           x.Status != FileDownloadStatus.InvalidRequest,
            TimeEstimatedSeconds = x.TimeEstimatedSeconds.GetValueOrDefault(),
            ErrorMessage = x.ErrorMessage,
            File = new FileDownLoadRequestFileItem
            {
                Name = x.Name ?? string.Empty,
                FileDownloadStatus = x.Status,
                FileId = x.FileId,
                Link = x.File?.Location,
                ErrorMessage = x.ErrorMessage,
            },
        };
    }
}
