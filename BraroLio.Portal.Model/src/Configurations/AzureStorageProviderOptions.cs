/*
 * Settings for Azure Storage, with connection strings, account names and container names for
 * avatars, meter data, templates, uploaded files and external documents; SectionName gives the
 * configuration section they come from. String settings start empty, except TemplateContainer
 * ("Templates") and UploadFilesContainer ("files"), so blob names need not be configured.
 */
namespace BraroLio.Portal.Model.Configurations;

public class AzureStorageProviderOptions
{
    public const string SectionName = "AzureStorage";
    public string StorageAccount { get; set; } = string.Empty!;
    public string StorageAccountKey { get; set; } = string.Empty!;
    public string ConnectionString { get; set; } = string.Empty!;
    public string AvatarConnectionString { get; set; } = string.Empty!;
    public string AvatarContainer { get; set; } = string.Empty!;
    public string MeterDataContainer { get; set; } = string.Empty!;
    public string MeterDataConnectionString { get; set; } = string.Empty!;
    public string TemplateConnectionString { get; set; } = string.Empty!;
    public string TemplateStorageAccount { get; set; } = string.Empty!;
    public string TemplateContainer { get; set; } = "Templates";
    public string UploadFilesContainer { get; set; } = "files";
    public string ExternalDocumentStorageAccountConnectionString { get; set; } = string.Empty!;
    public string BlobUrlForParticipantImage { get; set; } = string.Empty!;
    /// <summary>
    /// With no initializer, this stays Error, the enum's first member (0), unless configuration
    /// sets it.
    /// </summary>
    public AzureStorageProviderDuplicateHandling AzureStorageProviderDuplicateHandling { get; set; }
}

public enum AzureStorageProviderDuplicateHandling
{
    // Fail updload
    Error,

    // Add blob store based metadata revision
    AddRevision,

    // Override blob store
    Overwrite
}
