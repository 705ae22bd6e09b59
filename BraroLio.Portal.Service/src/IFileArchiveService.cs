namespace BraroLio.Portal.Service;

/// <summary>
/// Service for creating ZIP archives from files.
/// </summary>
public interface IFileArchiveService
{
    /// <summary>
    /// Creates a ZIP archive from the specified files.
    /// </summary>
    /// <param name="request">Archive request containing files and archive name</param>
    /// <param name="cancellationToken">Cancellation token for archive operation</param>
    /// <returns>Archive response containing ZIP stream and metadata</returns>
    Task<FileArchiveResponse> ArchiveAsync(FileArchiveRequest request, CancellationToken cancellationToken = default);
}
