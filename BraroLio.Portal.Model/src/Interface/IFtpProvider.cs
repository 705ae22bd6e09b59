/*
 * Lists files at a location and opens a file stream, which may be null.
 */
using Microsoft.Extensions.Logging;

namespace BraroLio.Portal.Model.Interface;

public interface IFtpProvider
{
    Task<List<FtpServerFile>>?GetFilesDirectory(string location, ILogger logger);
    Task<Stream?> GetFileStreamAsync(string location, string fileName, ILogger logger);
}
