using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class PortalFile
{
    public FileDirection? Direction
    {
        get; set;
    }

    /// <summary>
    /// Not stored; "exports" and "a.csv" give "exports/a.csv" on Linux, and a null part counts as
    /// empty.
    /// </summary>
    [NotMapped]
    public string FilePath { get => Path.Combine(Location ?? string.Empty, FileName ?? string.Empty); }
    public int FileId { get; set; }

    /// <summary>
    /// The id of the org that owns the file
    /// </summary>
    public int OrgId { get; set; }

    /// <summary>
    /// If this is a file request, this is the id of the user that made the request
    /// </summary>
    public int? UserId { get; set; }

    /// <summary>
    /// This is the location of the file in the storage system, e.g. the azure container name
    /// </summary>
    public string? Location { get; set; }

    /// <summary>
    /// The file name, ie the name of the file within the storage system
    /// </summary>
    public string? FileName { get; set; }

    /// <summary>
    /// The name of the blob container in the storage system
    /// </summary>
    public string? Container { get; set; }

    public string? Format { get; set; }

    /// <summary>
    /// The content type of the file
    /// </summary>
    public string? ContentType { get; set; }

    /// <summary>
    /// Used to track the status of the file
    /// </summary>
    public string? Status { get; set; }

    /// <summary>
    /// Non-nullable, so a new file defaults to DateTime.MinValue until its status is first written.
    /// </summary>
    public DateTime LastStatusUpdateUtc { get; set; }

    // a short lived token that proves the user has the right to download the file
    // the first time the file is accessed, the token is swapped for a fresh full release token, which is then passed to the ui to download the file
    // and to a http file access point to get the file itself
    [StringLength(30)]
    public string DownloadToken { get; set; } = string.Empty;

    public bool DataComplete { get; set; }

    public string? Error { get; set; }



    public string? FileRequestType { get; set; }

    public string? FileRequestParametersJson { get; set; }

    public string? FileRequestAsyncRef { get; set; }

    public virtual User? User { get; set; }

    public virtual Org Org { get; set; } = null!;

    /// <summary>
    /// Links this file to payments, statements and other owners through FileLink rows.
    /// </summary>
    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();

    public virtual ICollection<FileRequestDownload> FileRequestDownloads { get; set; } = new List<FileRequestDownload>();
}
