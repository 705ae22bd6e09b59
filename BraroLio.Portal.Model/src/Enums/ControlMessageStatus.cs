/*
 * Message statuses from Normal (0) to Error (4); Normal is the default.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum ControlMessageStatus
    {
        Normal = 0,
        Info,
        Success,
        Warning,
        Error
    }
}
