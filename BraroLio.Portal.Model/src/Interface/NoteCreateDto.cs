/*
 * Carries the fields for creating a note. NoteType is required as a value, while the text fields
 * are optional, and files may be attached as PortalFileUpdateDto items.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    public class NoteCreateDto
    {
        public NoteType NoteType { get; set; }
        public string? Title { get; set; }
        public string? EntityType { get; set; }
        public string? EntityRef { get; set; }
        public string? HtmlContent { get; set; }
        public string? ExternalRef { get; set; }

        public List<PortalFileUpdateDto>? Files { get; set; }
    }
}
