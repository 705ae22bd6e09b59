/*
 * Describes one uploaded file tied to a participant's settlement case, with its upload details,
 * storage location, URL and a type code.
 */
using System;

namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CaseFileUploadDto
    {
        public int FileId { get; set; }

        public string? FileName { get; set; }

        public DateTime? UploadDate { get; set; }

        public string? UploadedBy { get; set; }

        public string? Location { get; set; }

        public string? FileUrl { get; set; }

        public string? Container { get; set; }

        public int SettlementCase { get; set; }

        public int ParticipantId { get; set; }

        /// <summary>
        /// Nullable, so unset is a third state beside true and false.
        /// </summary>
        public bool? IsDeleted { get; set; }

        public int FileType { get; set; }

    }
}
