using BraroLio.Portal.Model.Entities.Base;

namespace BraroLio.Portal.Model.Entities
{
    /// <summary>
    /// Pending is the zero value, so an unset login status reads as Pending.
    /// </summary>
    public enum LoginStatus
    {
        Pending = default,
        Active = 1,
        Disabled = 2,
    }
}
