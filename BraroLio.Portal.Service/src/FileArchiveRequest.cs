using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Service;

/// <summary>
/// Files to put into one ZIP archive, and the archive's name (see IFileArchiveService).
/// </summary>
public class FileArchiveRequest
{
    public string ArchiveName { get; set; } = string.Empty;
    public List<FileRef> Files { get; set; } = new();
}

/// <summary>
/// The ZIP archive built from a FileArchiveRequest.
/// </summary>
public class FileArchiveResponse
{
    public string FileName { get; set; } = string.Empty;
    public string ContentType { get; set; } = "application/zip";
    public Stream ArchiveStream { get; set; } = Stream.Null;
}
