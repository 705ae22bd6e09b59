/*
 * Possible results of processing a file request, from completion to retry, failure or further
 * work.
 */
namespace BraroLio.Portal.Service.FileCreationServices;

public enum ProcessRequestResultOutcome
{
    CompletedFileCreated,
    CompletedFromExistingFile,
    CompletedChildFilesOnly,
    Retry,
    Failed,
    AdditionalWorkRequired,
    RequestNotRequiredOrCancelled
}
