/*
 * Describes a file uploaded for a participant's settlement case: who uploaded it, its name and
 * type, and where it is stored by location, container and URL.
 */
using System;

namespace BraroLio.Settlements.Model.Entities;

public class CaseFileUpload
{
    public int FileId { get; set; }
    public DateTime? UploadDate { get; set; }
    public string FileName { get; set; } = string.Empty;
    public int SettlementCase { get; set; }
    public string UploadedBy { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public int ParticipantId { get; set; }
    public bool? IsDeleted { get; set; }
    public int FileType { get; set; }
    public string FileUrl { get; set; } = string.Empty;
    public string Container { get; set; } = string.Empty;
}
