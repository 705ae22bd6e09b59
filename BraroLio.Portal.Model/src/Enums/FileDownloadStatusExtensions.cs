/*
 * Groups download statuses into two lists. CompletedList holds end states, which count Failed,
 * InvalidRequest and Canceled as well as Completed. PendingList holds the in-progress states
 * Pending and Processing.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Enums
{
    public static class FileDownloadStatusExtensions
    {
        public static List<FileDownloadStatus> CompletedList =
        [
            FileDownloadStatus.Completed, FileDownloadStatus.Failed, FileDownloadStatus.InvalidRequest,
            FileDownloadStatus.Canceled
        ];

        public static List<FileDownloadStatus> PendingList =
        [
            FileDownloadStatus.Pending, FileDownloadStatus.Processing
        ];
    }
}
