using System;
using System.Linq;
using Common.Exceptions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Update for the portal file.
    /// </summary>
    public class PortalFileUpdateDto
    {
        /// <summary>
        /// The org user name linked to the owning user of the file.
        /// </summary>
        public string? OrgUserName { get; set; }

        /// <summary>
        /// The org user identifier linked to the owning user of the file.
        /// </summary>
        public string? OrgUserId { get; set; }

        /// <summary>
        /// The file name.
        /// </summary>
        public string? FileName { get; set; }

        /// <summary>
        /// The blob storage container.
        /// </summary>
        public string? Container { get; set; }

        /// <summary>
        /// The blob storage location in the container.
        /// </summary>
        public string? Location { get; set; }

        /// <summary>
        /// Place to store an optional process report.
        /// </summary>
        public string? ProcessReport { get; set; }

        /// <summary>
        /// A numeric representation of the status.
        /// </summary>

        public FileStatus? Status { get; set; }

        /// <summary>
        /// A string value of the status.
        /// </summary>
        public string? StatusText { get; set; }

        /// <summary>
        /// The file format.
        /// </summary>
        public string? Format { get; set; }

        /// <summary>
        /// The mine type content type.
        /// </summary>
        public string? ContentType { get; set; }

        /// <summary>
        /// The time stamp of the last file file status
        /// update. This is used by the middleware api
        /// to assert stalled portal files, e.g. awaiting
        /// a caller promised update that fails to arrive.
        /// </summary>
        public DateTime? LastStatusUpdateUtc { get; set; }

        /// <summary>
        /// Null leaves the stored direction unchanged.
        /// </summary>
        public FileDirection? Direction { get; set; }

        /// <summary>
        /// Toggled to true if the file has been validated.
        /// </summary>
        public bool? Validated { get; set; }

        /// <summary>
        /// The number of rows excluding the header.
        /// </summary>
        public int? Rows { get; set; }

        /// <summary>
        /// The number of rows successfully processed.
        /// </summary>
        public int? RowsProcessed { get; set; }

        /// <summary>
        /// The number of rows failing to be processed.
        /// </summary>
        public int? RowsInError { get; set; }

        /// <summary>
        /// Toggled to true if the fie is ready t download.
        /// </summary>
        public bool? ReadyToDownLoad { get; set; }

        /// <summary>
        /// Null leaves the stored error unchanged; an empty string clears it.
        /// </summary>
        public string? Error { get; set; }

        /// <summary>
        /// The file request type.
        /// </summary>
        public string? FileRequestType { get; set; }

        /// <summary>
        /// The file request parameter json string.
        /// </summary>
        public string? FileRequestParametersJson { get; set; }

        /// <summary>
        /// Like every other field here, a null value keeps what is stored.
        /// </summary>
        public string? FileRequestAsyncRef { get; set; }


        /// <summary>
        /// Applied to the target entity project.
        /// </summary>
        public void ApplyTo(PortalFile entity, IQueryable<Entities.User> users)
        {

            // A partial update: each field changes the entity only when it is non-null, and an
            // empty string overwrites the stored value. Validated, Rows, RowsProcessed,
            // RowsInError, ReadyToDownLoad, ProcessReport and StatusText are never copied here.
            if (OrgUserName != null)
            {
                // The first user whose OrgUserName matches is taken, so a duplicate name picks
                // whichever row the query returns first.
                var user = users.FirstOrDefault(x => x.OrgUserName == OrgUserName);
                if(user == null)
                {
                    // Throws before any later field is copied, but anything already copied stays
                    // applied to the entity.
                    throw new AlsalioInvalidReferenceException("User");
                }
                entity.User = user;
            }

            // Runs after the OrgUserName lookup, so when both are sent the user found by OrgUserId
            // is the one kept.
            if (OrgUserId != null)
            {
                var user = users.FirstOrDefault(x => x.OrgUserId == OrgUserId);
                if (user == null)
                {
                    throw new AlsalioInvalidReferenceException("User");
                }
                entity.User = user;
            }

            if (FileName != null)
            {
                entity.FileName = FileName;
            }

            if (Container != null)
            {
                entity.Container = Container;
            }

            if(Location != null)
            {
                entity.Location = Location;
            }   

            if (Format != null) {
                entity.Format = Format;
            }

            if (ContentType != null)
            {
                entity.ContentType = ContentType;
            }
            // The timestamp is copied as given, with no check that it is later than the stored
            // one.
            if (LastStatusUpdateUtc.HasValue)
            {
                entity.LastStatusUpdateUtc = LastStatusUpdateUtc.Value;
            }

            if (Direction.HasValue)
            {
                entity.Direction = Direction.Value;
            }

            if (Error != null)
            {
                entity.Error = Error;
            }

            if (FileRequestType != null) {
                entity.FileRequestType = FileRequestType;

            }

            if (FileRequestParametersJson != null) {
                entity.FileRequestParametersJson = FileRequestParametersJson;
            }

            if (FileRequestAsyncRef != null)
            {
                entity.FileRequestAsyncRef = FileRequestAsyncRef;
            }

            // Applied last. The entity stores the enum name as a string, so renaming a FileStatus
            // member changes what is written.
            if(this.Status != null)
            {
                entity.Status = this.Status.ToString();
            }
        }
    }
}
