/*
 * Data formats JSON (0, the default) and CSV (1).
 */
namespace BraroLio.Portal.Model.Interface
{
    public enum DataFormat
    {
        JSON,
        CSV
    }
}
