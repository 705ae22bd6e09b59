/*
 * Job states: progress values 0 to 6, then Failed at 200, followed by Suspended, HasFailure,
 * Disabled and Running at 201 to 204. The later names are aliases of these values.
 */
namespace BraroLio.Portal.Model.Enums;
public enum ReplicationJobStatuses
{
    NotStarted = default,
    Preparing,
    ProcessingChildJobs,
    ProcessingChildActivities,
    Completing,
    Completed,
    Pending,
    Failed = 200,
    Suspended,
    HasFailure,
    Disabled,
    Running,

    // Names the callers use for the members above.
    New = NotStarted,
    Closed = Completed,
    Waiting = Pending,
    Error = Failed,
    ChildError = HasFailure,
}
