/*
 * Event log sources numbered 1 and 2; the default value 0 has no name.
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum EventLogTypeEnum
    {
        SeriLog = 1,
        Audit = 2
    }
}
