/*
 * Record of one file attached to a case, with its name, location, container and file type.
 */
namespace BraroLio.Settlements.Model;

public class FileCase
{
    public int CaseFileId { get; set; }
    public int CaseId { get; set; }
    public string? FileName { get; set; }
    public string? FileLocation { get; set; }
    public string? Container { get; set; }
    /// <summary>
    /// Defaults to the UTC time the instance is created, unless it is set afterwards.
    /// </summary>
    public DateTime CreateUtc { get; set; } = DateTime.UtcNow;
    public CaseFileType FileTypeId { get; set; }
}
