using System;
using System.Linq;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// File link used to download a file from the parent entity
    /// e.g. statement or payment.
    /// </summary>
    public class PortalFileLinkItemDto
    {

        /// <summary>
        /// A file id that is ketp secret from the
        /// client.
        /// </summary>
        public int FileId { get; set; }

        /// <summary>
        /// The file name.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// The download token for the file represented by this
        /// link. Use this token to construct a download url.
        /// </summary>
        public string DownloadToken { get; set; } = string.Empty;

        /// <summary>
        /// The link type, i.e. the type of file this link is linking
        /// too.
        /// </summary>
        public FileLinkType Type { get; set; } = FileLinkType.None;
    }
}
