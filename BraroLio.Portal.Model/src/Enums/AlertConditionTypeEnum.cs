/*
 * Alert conditions numbered 1 to 3; a default-initialised field holds the unnamed value 0.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum AlertConditionTypeEnum
    {
        Above = 1,
        Below = 2,
        On = 3
    }
}
