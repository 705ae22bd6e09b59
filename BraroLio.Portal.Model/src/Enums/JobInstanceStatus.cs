/*
 * Job instance states whose display Descriptions match their names. Running is 0, so a
 * default-initialised status reads as Running, not Pending or Unknown. The values run from Running
 * at 0 to Unknown, declared last, at 8.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums;
public enum JobInstanceStatus
{
    [Description("Running")]
    Running = default,
    [Description("Pending")]
    Pending,
    [Description("Completed")]
    Completed,
    [Description("Failed")]
    Failed,
    [Description("Terminated")]
    Terminated,
    [Description("Suspended")]
    Suspended,
    [Description("Started")]
    Started,
    [Description("Starting")]
    Starting,
    [Description("Unknown")]
    Unknown
}
