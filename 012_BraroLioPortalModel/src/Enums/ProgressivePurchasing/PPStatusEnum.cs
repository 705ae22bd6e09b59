using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    /// <summary>
    /// Inactive is 255 and shows as Cancelled; the rest count up from Active at 1.
    /// </summary>
    public enum PPStatusEnum
    {
        [Description("Active")] Active = 1,
        [Description("Pending")] Pending,
        [Description("Expired")] Expired,
        [Description("Draft")] Draft,
        [Description("Cancelled")] Inactive = 0xff
    }
}
