/*
 * Ignores the request contents and returns an empty list of file request items after a one-second
 * delay.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service.OrgServices.Files;

public class AccountFileRequestHandler : IFileRequestHandler
{
    public async Task<List<FileRequestItem>> GenerateFileRequestItemAsync(GenerateFileRequest request)
    {
        // Simulate delay
        await Task.Delay(1000);

        return [];
    }
}
