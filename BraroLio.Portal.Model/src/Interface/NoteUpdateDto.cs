/*
 * Carries the fields for a note update. Every field is nullable, including NoteType, unlike
 * NoteCreateDto.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    public class NoteUpdateDto
    {
        public NoteType? NoteType { get; set; }
        public string? Title { get; set; }
        public string? EntityType { get; set; }
        public string? EntityRef { get; set; }
        public string? HtmlContent { get; set; }
        public string? ExternalRef { get; set; }
    }
}
