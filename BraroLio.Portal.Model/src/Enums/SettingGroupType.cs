/*
 * Setting groups numbered 1 to 3; an unset value of 0 names no group.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum SettingGroupType
    {
        General = 1,
        Notification = 2,
        ProgressivePurchasing = 3
    }
}
