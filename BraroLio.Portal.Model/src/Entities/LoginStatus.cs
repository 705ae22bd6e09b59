/*
 * Login states with only three distinct values: Pending 0, Active 1 and Disabled 2. Every other
 * name is an alias, so Locked == Expired is true. Parsing an alias yields its base value, and a
 * switch cannot list two names of one value.
 */
using BraroLio.Portal.Model.Entities.Base;

namespace BraroLio.Portal.Model.Entities
{
    public enum LoginStatus
    {
        Pending = default,
        Active = 1,
        Disabled = 2,

        // Names the callers use for the members above.
        New = Pending,
        Accepted = Active,
        UserActivated = Active,
        AccountActivated = Active,
        Locked = Disabled,
        Suspended = Disabled,
        Deactivated = Disabled,
        Inactive = Disabled,
        Expired = Disabled,
    }
}
