using System;
using System.Linq;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Data set corresponding to the file request item
    /// </summary>
    public class PortalFileDataDto
    {
        /// <summary>
        /// The FileId is the identifier mapped the
        /// file id in the data base, if this has been 
        /// uploaded and recorded. Otherwise this will
        /// be 0.
        /// </summary>
        public int FileId { get; set; }

        /// <summary>
        /// The name of the file being represented.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// The file format being represented in the file.
        /// </summary>
        public string Format { get; set; } = string.Empty;

        /// <summary>
        /// The content type of the file to expect.
        /// This is important for validation but also
        /// for serving the file to the client in the
        /// correct format. Ask for sample HTTP response
        /// of a file attachment from the middleware
        /// just to be sure.
        /// </summary>
        public string ContentType { get; set; } = string.Empty;

        /// <summary>
        /// Empty when the stored item has no error, because the conversion swaps null for an empty
        /// string.
        /// </summary>
        public string Error { get; set; } = string.Empty;

        /// <summary>
        /// Empty when the item has no Org loaded, so a missing navigation does not throw.
        /// </summary>
        public string OrgName { get; set; } = string.Empty;
        /// <summary>
        /// UserName, UserEmail and UserIdentifier come from User.Login and are empty when either
        /// User or Login is null.
        /// </summary>
        public string UserName { get; set; } = string.Empty;

        /// <summary>
        /// The org user name. This maps to the org user name
        /// </summary>
        public string UserIdentifier { get; set; } = string.Empty;
        public string UserEmail { get; set; } = string.Empty;
        /// <summary>
        /// Status and Direction are the enum names as strings, so clients compare against names
        /// rather than numbers.
        /// </summary>
        public string Status { get; set; } = string.Empty;
        public string StatusText { get; set; } = string.Empty;
        public string Direction { get; set; } = string.Empty;

        /// <summary>
        /// Copied from the stored item without change.
        /// </summary>
        public string FileRequestType { get; set; } = string.Empty;

        /// <summary>
        /// Copied as stored, with no conversion to UTC or any other time zone.
        /// </summary>
        public DateTime LastStatusUpdateUtc { get; set; }

        /// <summary>
        /// Toggled to true if this file is a validation for an upload.
        /// In this case, its status will expected to be in 
        /// validated mode. This is used for forms and portal upload
        /// views
        /// </summary>
        public bool Validated { get; set; }

        /// <summary>
        /// The number of rows excluding the header.
        /// </summary>
        public int Rows { get; set; }
        /// <summary>
        /// The number of rows successfully processed.
        /// </summary>
        public int RowsProcessed { get; set; }

        /// <summary>
        /// The number of rows with processing errors.
        /// </summary>
        public int RowsInError { get; set; }

        /// <summary>
        /// If the file was not completed when it reached the
        /// data base, then this is toggled to true.
        /// </summary>
        public bool NotCompleted { get; set; }

        /// <summary>
        /// Toggled to true if the file is ready to download.
        /// A file is ready to download if the last update is empty
        /// or if there is an url and the time has passed.
        /// </summary>
        public bool ReadyToDownLoad { get; set; }
        
        /// <summary>
        /// Convert to a data DTO.
        /// </summary>
        /// <param name="v"></param>
        public static explicit operator PortalFileDataDto(FileRequestItem v)
        {
            // FileId takes its value from FileRequestItemId. The string fields other than Error
            // are copied as they are and may be null if the stored item holds null. Only the Org
            // and User navigations are guarded with null checks. NotCompleted is never set here,
            // so it stays false.
            return new PortalFileDataDto
            {
                FileId = v.FileRequestItemId,
                ContentType = v.ContentType,
                Direction = v.Direction.ToString(),
                Error = v.Error ?? string.Empty,
                FileName = v.FileName,
                FileRequestType = v.FileRequestType,
                Format = v.Format,
                OrgName = v.Org?.OrgName ?? string.Empty,
                ReadyToDownLoad = v.ReadyToDownLoad,
                Rows = v.Rows,
                RowsInError = v.RowsInError,
                RowsProcessed = v.RowsProcessed,
                Status = v.Status.ToString(),
                StatusText = v.StatusText,
                LastStatusUpdateUtc = v.LastStatusUpdateUtc,
                UserEmail = v.User?.Login?.Email ?? string.Empty,
                UserIdentifier = v.User?.Login?.UserIdentifier ?? string.Empty,
                UserName = v.User?.Login?.UserName ?? string.Empty,
                Validated = v.Validated
            };
        }

    }
}
