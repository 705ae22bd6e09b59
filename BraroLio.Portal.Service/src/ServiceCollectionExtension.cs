/*
 * Adds the Azure services read from configuration and a scoped ISecurityService, returning the
 * collection so registrations can be chained; scoped means one security service per DI scope.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.AzureServices;
using BraroLio.Portal.Service.Security;

namespace BraroLio.Portal.Service;

public static class ServiceCollectionExtension
{
    public static IServiceCollection AddCoreServices(this IServiceCollection services,
         IConfiguration configuration)
    {
        return services.AddAzureServices(configuration)
            .AddScoped<ISecurityService, AlsalioSecurityService>();
           
    }
}
