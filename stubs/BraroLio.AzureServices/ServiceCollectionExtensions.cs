// Stand-in for the cloud storage registration: registers a local-disk IStorageProvider.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.AzureServices;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Storage:RootPath is the folder the files go to (default: "storage" under the temp folder);
    /// Storage:BaseUrl is the address the host serves that folder at (default "/storage").
    /// </summary>
    public static IServiceCollection AddAzureServices(this IServiceCollection services, IConfiguration configuration)
    {
        var root = configuration["Storage:RootPath"];
        if (string.IsNullOrWhiteSpace(root)) root = Path.Combine(Path.GetTempPath(), "storage");
        var baseUrl = configuration["Storage:BaseUrl"];
        if (string.IsNullOrWhiteSpace(baseUrl)) baseUrl = "/storage";
        return services.AddSingleton<IStorageProvider>(new LocalDiskStorageProvider(root, baseUrl));
    }
}
