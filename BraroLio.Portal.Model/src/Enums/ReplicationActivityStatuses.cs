/*
 * Activity states: progress values 0 to 2, then Failed at 200, Suspended at 300 and Flagged at
 * 301.
 */
namespace BraroLio.Portal.Model.Enums;
public enum ReplicationActivityStatuses
{
    NotStarted = default,
    Running,
    Completed,
    Failed = 200,
    Suspended = 300,
    Flagged,
}
