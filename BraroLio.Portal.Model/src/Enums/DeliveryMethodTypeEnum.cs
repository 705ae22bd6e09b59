/*
 * Delivery methods numbered 1 to 3; only SystemNotification carries a display Description.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums
{
    public enum DeliveryMethodTypeEnum
    {
        Sms = 1,
        Email = 2,
        [Description("System Notification")] SystemNotification = 3
    }
}
