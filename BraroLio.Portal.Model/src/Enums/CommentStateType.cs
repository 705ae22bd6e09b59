/*
 * Whether a comment can be edited; ReadOnly is 0, the default.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum CommentStateType
    {
        ReadOnly,
        Editable
    }
}
