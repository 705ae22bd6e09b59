/*
 * Expands a GenerateFileRequest into a list of FileRequestItem entries.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.OrgServices.Files;

public interface IFileRequestHandler
{
    Task<List<FileRequestItem>> GenerateFileRequestItemAsync(GenerateFileRequest request);
}
