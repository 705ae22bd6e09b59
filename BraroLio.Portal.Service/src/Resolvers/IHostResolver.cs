using Microsoft.Extensions.Configuration;

namespace BraroLio.Portal.Service.Resolvers;

public interface IHostResolver
{
    /// <summary>
    /// Return specific base url (BE URL)
    /// </summary>
    /// <returns></returns>
    string GetBaseUrl();

    /// <summary>
    /// Returns the URL of the current request, unlike GetBaseUrl, which returns the backend base
    /// URL.
    /// </summary>
    string GetCurrentRequestUrl();
}
