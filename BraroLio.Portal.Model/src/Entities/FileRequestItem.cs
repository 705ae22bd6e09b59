namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// One file of a file request (an upload or a download) with its processing state: the rows read,
/// processed and in error, and whether it is ready to download.
/// </summary>
public class FileRequestItem : IOrgEntity
{
    public int FileRequestItemId { get; set; }

    public int OrgId { get; set; }

    public int? UserId { get; set; }

    public string FileName { get; set; } = string.Empty;

    public string Format { get; set; } = string.Empty;

    public string ContentType { get; set; } = string.Empty;

    public FileDirection? Direction { get; set; }

    public string FileRequestType { get; set; } = string.Empty;

    public string? FileRequestParametersJson { get; set; }

    public FileStatus Status { get; set; }

    public string StatusText { get; set; } = string.Empty;

    public DateTime LastStatusUpdateUtc { get; set; }

    public string? Error { get; set; }

    public bool Validated { get; set; }

    public int Rows { get; set; }

    public int RowsProcessed { get; set; }

    public int RowsInError { get; set; }

    public bool ReadyToDownLoad { get; set; }

    public virtual Org? Org { get; set; }

    public virtual User? User { get; set; }
}
