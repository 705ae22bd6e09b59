/*
 * Pairs a FileRequestType with a Recreate flag for a file download job request.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.ViewModels
{
    public class FileDownloadJobRequest
    {
        public FileRequestType DataType { get; set; }
        public bool Recreate { get; set; }
    }
}
