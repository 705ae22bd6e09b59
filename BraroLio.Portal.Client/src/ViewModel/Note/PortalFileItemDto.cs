/*
 * Local file record used by FileViewModel.ExistingFileInfo and NoteViewModel.FilesToRemove.
 * Strings default to empty and CreatedDateTimeUtc to DateTime.MinValue.
 */
namespace BraroLio.Portal.Client.ViewModel.Note;

public class PortalFileItemDto
{
    public int FileId { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string Format { get; set; } = string.Empty;
    public string ContentType { get; set; } = string.Empty;
    public DateTime CreatedDateTimeUtc { get; set; } = DateTime.MinValue;
}
