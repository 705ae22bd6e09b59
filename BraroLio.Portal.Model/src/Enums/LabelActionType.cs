/*
 * Label changes: Add (0, the default) or Remove (1).
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum LabelActionType
    {
        Add = default,
        Remove
    }
}
