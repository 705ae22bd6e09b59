/*
 * Lock levels 1 and 2; a default-initialised value, 0, has no name.
 */
namespace BraroLio.Portal.Model.Enums.ProgressivePurchasing
{
    public enum NominationLockedStatusEnum
    {
        SoftLocked = 1,
        Locked = 2
    }
}
