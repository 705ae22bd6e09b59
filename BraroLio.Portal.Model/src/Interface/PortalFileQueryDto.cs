/*
 * Filter criteria for querying portal files, extending QueryRequest with nullable fields so any
 * criterion can be left unset. The three bool? flags have three states, where null means the flag
 * is not given.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class PortalFileQueryDto : QueryRequest
{
    public string? OrgUserName { get; set; }

    public string? OrgUserId { get; set; }

    public string? FileName { get; set; }

    public string? Container { get; set; }

    public string? Location { get; set; }

    public string? ProcessReport { get; set; }
    
    public string? Format { get; set; }

    public string? ContentType { get; set; }

    public FileStatus? Status { get; set; }

    public string? StatusText { get; set; }

    public FileDirection? Direction { get; set; }

    public bool? Validated { get; set; }

    public bool? NotCompleted { get; set; }

    public bool? ReadyToDownLoad { get; set; }
    
    public string? Error { get; set; }
    
    public string? FileRequestType { get; set; }
    
    public string? FileRequestParametersJson { get; set; }

    public string? FileRequestAsyncRef { get; set; }

    public int[]? FileIdList { get; set; }

    /// <summary>
    /// Paired From/To values, each nullable on its own, so a range may be open at either end.
    /// </summary>
    public DateTime? FromLastStatusUpdateUtc { get; set; }

    public DateTime? ToLastStatusUpdateUtc { get; set; }

    public int? FromRows { get; set; }
    
    public int? ToRows { get; set; }

    public int? FromRowsProcessed { get; set; }

    public int? ToRowsProcessed { get; set; }

    public int? FromRowsInError { get; set; }

    public int? ToRowsInError { get; set; }

}
