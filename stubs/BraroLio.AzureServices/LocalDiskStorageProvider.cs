// Stand-in for the cloud blob storage: keeps every file under one folder on local disk, as
// {root}/{container}/{location}/{file name}. Only the members the portal calls do work.
using System.IO.Compression;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.AzureServices;

public class LocalDiskStorageProvider : IStorageProvider
{
    private readonly string _root;
    private readonly string _baseUrl;

    public LocalDiskStorageProvider(string rootPath, string baseUrl)
    {
        _root = Path.GetFullPath(rootPath);
        _baseUrl = baseUrl.TrimEnd('/');
        Directory.CreateDirectory(_root);
    }

    /// <summary>
    /// Full path of a relative storage path; a path that leaves the storage folder is refused.
    /// </summary>
    private string FullPath(params string?[] parts)
    {
        var path = Path.GetFullPath(Path.Combine(_root, Path.Combine(parts.Where(p => !string.IsNullOrEmpty(p)).Select(p => p!.TrimStart('/', '\\')).ToArray())));
        if (!path.StartsWith(_root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            throw new UnauthorizedAccessException($"Path outside storage: {string.Join('/', parts)}");
        return path;
    }

    private string PortalFilePath(PortalFile file) => FullPath(file.Container, file.Location, file.FileName);

    private static FileStream Create(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        return File.Create(path);
    }

    public async Task<string> CreateAvatar(string encodedByteArray)
    {
        var name = Guid.NewGuid().ToString("N") + ".png";
        var path = FullPath("avatars", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllBytesAsync(path, Convert.FromBase64String(encodedByteArray));
        return $"{_baseUrl}/avatars/{name}";
    }

    public async Task WriteTextFile(PortalFile portalFile, string content)
    {
        var path = PortalFilePath(portalFile);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllTextAsync(path, content);
    }

    public Task<Stream> ReadStream(PortalFile portalFile, bool isDownload = false) =>
        Task.FromResult<Stream>(File.OpenRead(PortalFilePath(portalFile)));

    public async Task<string> ArchiveFile(PortalFile zipFile, List<(string name, PortalFile file)> subFiles)
    {
        var path = PortalFilePath(zipFile);
        await using (var stream = Create(path))
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var (name, file) in subFiles)
            {
                if (file is null) continue;
                zip.CreateEntryFromFile(PortalFilePath(file), string.IsNullOrEmpty(name) ? file.FileName! : $"{name.TrimEnd('/')}/{file.FileName}");
            }
        }
        return Path.GetRelativePath(_root, path).Replace('\\', '/');
    }

    public async Task<string> UploadBytesAsync(string container, string blobPath, byte[] fileContents, Dictionary<string, string>? tags = null)
    {
        var path = FullPath(container, blobPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllBytesAsync(path, fileContents);
        return Path.GetRelativePath(_root, path).Replace('\\', '/');
    }

    public async Task<FileRef> DownloadFileAsync(string url, CancellationToken cancellationToken = default)
    {
        var path = FullPath(url);
        return new FileRef(Path.GetFileName(path), await File.ReadAllBytesAsync(path, cancellationToken));
    }

    /// <summary>
    /// The address the host serves the stored file at (under the base URL), each segment escaped.
    /// </summary>
    public string GenerateAccessUrl(string container, string blobName) =>
        $"{_baseUrl}/{string.Join('/', $"{container}/{blobName}".Split('/').Select(Uri.EscapeDataString))}";

    public Task<byte[]> ZipFilesAsync(FileRef[] files, CancellationToken cancellationToken = default)
    {
        using var memory = new MemoryStream();
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
        {
            foreach (var file in files)
            {
                using var entry = zip.CreateEntry(file.FileName).Open();
                entry.Write(file.Bytes);
            }
        }
        return Task.FromResult(memory.ToArray());
    }

    // Members the portal does not call.
    private static NotSupportedException NotUsed() => new("Not used by the portal's local storage.");
    public Task<StorageInfo> WriteTextFileAsync(string org, string path, string filename, string txt) => throw NotUsed();
    public IStorageWriter WriteTextFileStream(string org, string path, string filename) => throw NotUsed();
    public Task<Stream> GetStreamAsync(FileRequestItem fileRequestItem) => throw NotUsed();
    public Task<Stream> GetStreamAsync(string org, string container, string location, string fileName) => throw NotUsed();
    public Task<bool> MoveFileAsync(string sourceContainer, string sourceLocation, string sourceFileName, string targetOrg, string targetLocation, string targetFileName) => throw NotUsed();
    public Task<string> GetTemplateFile(string org, string templateName) => throw NotUsed();
    public Task SaveTemplateFile(string org, string templateName, string content) => throw NotUsed();
    public Task CreateFileFromStream(string container, string location, string fileName, Stream stream) => throw NotUsed();
    public Task<Dictionary<string, List<string>>> ListTemplates() => throw NotUsed();
    public Task<string> UploadFileFromStream(string location, string fileName, Stream stream) => throw NotUsed();
    public Task<string> WriteTextFile(string container, string path, Stream stream) => throw NotUsed();
    public Task<Stream> WriteStream(PortalFile portalFile) => throw NotUsed();
    public Task<bool> ConfirmFileExists(PortalFile portalFile) => throw NotUsed();
    public Task<string> MoveDocumentToStorageAccount(string url) => throw NotUsed();
    public (string container, string path) GetContainerAndPath(string blobUrl) => throw NotUsed();
    public string[] GetSegmentsInUrl(string blobUrl) => throw NotUsed();
    public PortalFile? GetPortalFile(string url, int OrgId) => throw NotUsed();
    public string GetFilePath(string url) => throw NotUsed();
    public string GetFileType(string url) => throw NotUsed();
    public string GetBlobUrlForParticipantImage() => throw NotUsed();
    public Task<List<BlobStorageFileData>> ListContainerFiles(string container, string folderName, string? fileName = null, bool includeData = true) => throw NotUsed();
    public Task<bool> MoveFileWithinContainerAsync(string container, string fromFolder, string toFolder, string fileName) => throw NotUsed();
}
