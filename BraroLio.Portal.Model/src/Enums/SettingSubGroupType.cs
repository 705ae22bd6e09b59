/*
 * Setting subgroups Email (1) and SMS (2); the value 0 is unnamed.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum SettingSubGroupType
    {
        Email = 1,
        SMS = 2
    }
}
