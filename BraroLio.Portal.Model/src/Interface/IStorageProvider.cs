/*
 * Declares the storage operations the portal codes against: writing, reading, moving, listing,
 * archiving, zipping and uploading files, plus helpers that take blob URLs apart. Files are
 * addressed in three ways: org, container, location and file name strings; PortalFile records; or
 * URLs. Four members have default bodies that return an empty array, an empty string or
 * default(FileRef), so an implementation that does not override them compiles and returns those
 * values without touching storage.
 */
using System.IO;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Model.Interface;

public interface IStorageProvider

{
     public Task<StorageInfo> WriteTextFileAsync(string org, string path, string filename, string txt);
     /// <summary>
     /// Unlike the other write calls this is synchronous and hands back an IStorageWriter, so the
     /// caller writes the text through that writer rather than passing it in.
     /// </summary>
     public IStorageWriter WriteTextFileStream(string org, string path, string filename);

     public Task<Stream> GetStreamAsync(FileRequestItem fileRequestItem);
     /// <summary>
     /// Overload of the FileRequestItem version that takes the org, container, location and file
     /// name directly.
     /// </summary>
     public Task<Stream> GetStreamAsync(string org, string container, string location, string fileName);

     public Task<string> CreateAvatar(string encodedByteArray);

    public Task<bool> MoveFileAsync(string sourceContainer, string sourceLocation, string sourceFileName, string targetOrg, string targetLocation, string targetFileName);
    public Task<string> GetTemplateFile(string org, string templateName);
    public Task SaveTemplateFile(string org, string templateName, string content);
    public Task CreateFileFromStream(string container, string location, string fileName, Stream stream);
    public Task<Dictionary<string, List<string>>> ListTemplates();

    Task<string> UploadFileFromStream(string location, string fileName, Stream stream);

    string GenerateAccessUrl(string container, string blobName);
    Task WriteTextFile(PortalFile portalFile, string content);
    Task<string> WriteTextFile(string container, string path, Stream stream);
    Task<Stream> WriteStream(PortalFile portalFile);
    /// <summary>
    /// isDownload defaults to false, so callers that only read the file can leave it out.
    /// </summary>
    Task<Stream> ReadStream(PortalFile portalFile, bool isDownload = false);
    Task<bool> ConfirmFileExists(PortalFile portalFile);
    /// <summary>
    /// Each sub-file is added under its own file name, in the zip folder given in its tuple (the
    /// zip's root when that is empty).
    /// </summary>
    Task<string> ArchiveFile(PortalFile zipFile, List<(string name, PortalFile file)> subFiles);

    Task<string> MoveDocumentToStorageAccount(string url);

    (string container, string path) GetContainerAndPath(string blobUrl);
    string[] GetSegmentsInUrl(string blobUrl);
    /// <summary>
    /// The return type is nullable, so callers must handle a URL that yields no PortalFile for the
    /// given OrgId.
    /// </summary>
    PortalFile? GetPortalFile(string url, int OrgId);
    string GetFilePath(string url);
    string GetFileType(string url);

    string GetBlobUrlForParticipantImage();

    /// <summary>
    /// fileName is optional and includeData defaults to true.
    /// </summary>
    public Task<List<BlobStorageFileData>> ListContainerFiles(string container, string folderName, string? fileName = null, bool includeData = true);

    public Task<bool> MoveFileWithinContainerAsync(string container, string fromFolder , string toFolder , string fileName);

    /// <summary>
    /// The default body returns an empty byte array without reading any of the files, so only an
    /// implementation that overrides it produces real zip content.
    /// </summary>
    public Task<byte[]> ZipFilesAsync(FileRef[] files, CancellationToken cancellationToken = default) => Task.FromResult(Array.Empty<byte>());
    /// <summary>
    /// The default returns an empty string instead of a location, and tags are ignored.
    /// </summary>
    public Task<string> UploadBytesAsync(string container, string blobPath, byte[] fileContents, Dictionary<string,string>? tags = null) => Task.FromResult(string.Empty);
    /// <summary>
    /// The default returns default(FileRef), which is null if FileRef is a reference type.
    /// </summary>
    public Task<FileRef> DownloadFileAsync(string url, CancellationToken cancellationToken = default ) => Task.FromResult(default(FileRef));
    Task<byte[]> DownloadAsync(string url, CancellationToken cancellationToken = default) => Task.FromResult(Array.Empty<byte>());


}
