/*
 * Picks a file request handler by entity type. Account gets a new AccountFileRequestHandler on
 * each call, and any other value throws ArgumentOutOfRangeException.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.OrgServices.Files;

public class FileRequestHandlerFactory : IFileRequestHandlerFactory
{
    public IFileRequestHandler GetHandler(FileDownloadEntityType entityType)
    {
        return entityType switch
        {
            FileDownloadEntityType.Account => new AccountFileRequestHandler(),
            _ => throw new ArgumentOutOfRangeException(nameof(entityType), entityType, null)
        };
    }
}
