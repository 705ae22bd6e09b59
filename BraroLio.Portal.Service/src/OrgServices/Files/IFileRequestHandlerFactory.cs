/*
 * Picks the IFileRequestHandler for a given file download entity type.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.OrgServices.Files;

public interface IFileRequestHandlerFactory
{
    public IFileRequestHandler GetHandler(FileDownloadEntityType entityType);
}
