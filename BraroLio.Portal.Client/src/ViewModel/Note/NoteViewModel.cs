/*
 * Holds a note for viewing and editing: subject, text and HTML body, privacy, authors, timestamps
 * and attached files, plus files queued for removal. Two conversions build it from note data
 * records with the same mapping, one explicit and one implicit. Each turns the attached files
 * through FileViewModel's explicit cast.
 */
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Note;

public class NoteViewModel
{
    /// <summary>
    /// True for the default InteractionId of zero.
    /// </summary>
    public bool NewInteraction => InteractionId == 0;

    public int InteractionId { get; set; }
    public string EntityType { get; set; } = string.Empty;
    public string EntityRef { get; set; } = string.Empty;
    public string ExternalRef { get; set; } = string.Empty;
    public NoteType NoteType { get; set; }
    public bool IsPrivate { get; set; } = false;
    public string CreatedBy { get; set; } = string.Empty;
    public string UpdatedBy { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string HtmlContent { get; set; } = string.Empty;
    /// <summary>
    /// Both timestamps default to the moment of construction; the conversions overwrite only
    /// CreatedDateTimeUtc.
    /// </summary>
    public DateTime? CreatedDateTimeUtc { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedDateTimeUtc { get; set; } = DateTime.UtcNow;
    public List<FileViewModel> Files { get; set; } = [];
    /// <summary>
    /// The element type here is this namespace's PortalFileItemDto, not the model one.
    /// </summary>
    public List<PortalFileItemDto> FilesToRemove { get; set; } = [];

    public int ThreadId { get; set; }
    public int OrgId { get; set; }

    public static explicit operator NoteViewModel(NoteItemDto note)
    {
        return new()
        {
            InteractionId = note.Id,
            IsPrivate = note.NoteType == NoteType.Private,
            CreatedBy = note.CreatedBy,
            Subject = note.Title ?? string.Empty,
            HtmlContent = note.HtmlContent ?? string.Empty,
            CreatedDateTimeUtc = note.CreatedDate,
            Files = (from x in note?.Files ?? [] select (FileViewModel)x).ToList(),
        };
    }

    /// <summary>
    /// Implicit, so a NoteDataDto can be assigned to a NoteViewModel variable without a cast.
    /// </summary>
    public static implicit operator NoteViewModel(NoteDataDto note)
    {
        return new()
        {
            InteractionId = note.Id,
            IsPrivate = note.NoteType == NoteType.Private,
            CreatedBy = note.CreatedBy,
            Subject = note.Title ?? string.Empty,
            HtmlContent = note.HtmlContent ?? string.Empty,
            CreatedDateTimeUtc = note.CreatedDate,
            Files = (from x in note?.Files ?? [] select (FileViewModel)x).ToList(),
        };
    }
}
