/*
 * Pairs a file name with string content, and separately locates a file by container, folder and
 * name for a target participant code.
 */
namespace BraroLio.Portal.Model.Models.FileRequests;

public class BlobStorageFileData
{
    public string FileName { get; set; }
    public string FileStream { get; set; }
}

public class BlobStorageFileReference
{
    public string FileName { get; set; }
    public string Container { get; set; }
    public string Folder { get; set; }
    public string TargetParticipantCode { get; set; }
}
