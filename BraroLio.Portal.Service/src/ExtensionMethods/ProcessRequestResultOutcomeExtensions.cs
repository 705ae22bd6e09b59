/*
 * Treats an outcome as completed only when it is one of the three Completed values; every other
 * outcome returns false.
 */
using BraroLio.Portal.Service.FileCreationServices;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class ProcessRequestResultOutcomeExtensions
{
    public static bool IsCompleted(this ProcessRequestResultOutcome outcome)
    {
        return outcome switch
        {
            ProcessRequestResultOutcome.CompletedFileCreated => true,
            ProcessRequestResultOutcome.CompletedFromExistingFile => true,
            ProcessRequestResultOutcome.CompletedChildFilesOnly => true,
            _ => false
        };
    }
}
