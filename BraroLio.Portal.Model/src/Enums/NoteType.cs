/*
 * Note kinds 0 to 2; Private is an alias equal to Internal.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum NoteType
    {
        Public = default,
        Internal,
        Html,

        Private = Internal
    }
}
