using System.Linq;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Data set corresponding to the file request item.
    /// </summary>
    public class PortalFileItemDto
    {
        /// <summary>
        /// The database identifier.
        /// </summary>
        public int FileId { get; set; }

        /// <summary>
        /// The org identifier.
        /// </summary>
        public int OrgId { get; set; }
        /// <summary>
        /// The user identifier.
        /// </summary>
        public int? UserId { get; set; }

        /// <summary>
        /// The name of the user, can match against OrgId
        /// and UserId.
        /// </summary>
        public string OrgUserName { get; set; } = string.Empty;

        /// <summary>
        /// The name of the file being represented.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// The file request status string representation.
        /// </summary>
        public string StatusText { get; set; } = string.Empty;

        /// <summary>
        /// The download, upload or form response.
        /// </summary>
        public FileDirection? Direction { get; set; }

        /// <summary>
        /// The file request type.
        /// </summary>
        public string FileRequestType { get; set; } = string.Empty;


        /// <summary>
        /// Select the file DTO for the mapper in a linq query.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IQueryable<PortalFileItemDto> Select(IQueryable<FileRequestItem> source)
        {
            // Built as a projection so that LINQ to Entities can turn it into SQL that reads only
            // these columns. Because it is an expression, v.User.OrgUserName is read through a
            // join and does not throw in SQL when User is missing. Run in memory with a null User,
            // it would throw.
            return source.Select(v => new PortalFileItemDto
            {
                FileId = v.FileRequestItemId,
                OrgId = v.OrgId,
                UserId = v.UserId,
                OrgUserName = v.User.OrgUserName,
                FileName = v.FileName,
                Direction = v.Direction,
                StatusText = v.StatusText,
                FileRequestType = v.FileRequestType
            });
        }

    }
}
