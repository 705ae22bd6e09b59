/*
 * Which entity a file download is for: Account (0) or Site (1).
 */
namespace BraroLio.Portal.Model.Enums
{
    public enum FileDownloadEntityType
    {
        Account,
        Site,
    }
}
