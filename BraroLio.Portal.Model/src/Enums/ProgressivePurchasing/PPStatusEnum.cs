using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    /// <summary>
    /// Inactive is 255 and shows as Cancelled; the rest count up from Active at 1. Unknown (0) is no status.
    /// </summary>
    public enum PPStatusEnum
    {
        [Description("Active")] Active = 1,
        [Description("Pending")] Pending,
        [Description("Expired")] Expired,
        [Description("Draft")] Draft,
        [Description("Cancelled")] Inactive = 0xff,
        [Description("Unknown")] Unknown = 0,
        [Description("Waiting for admin action")] WaitingForAdminAction = 0x100,
        [Description("Suspended")] Suspended,

        // Names the callers use for the members above (the server sets Pending/Active/Expired
        // for a period before, within and after its trading dates).
        [Description("Active")] Open = Active,
        [Description("Pending")] NotStarted = Pending,
        [Description("Expired")] Closed = Expired
    }
}
