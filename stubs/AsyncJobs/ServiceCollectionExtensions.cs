// STAND-IN registration: the in-process job host, its worker, and the orchestration client.
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.FileCreationServices;

namespace BraroLio.Stubs.AsyncJobs;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAsyncJobs(this IServiceCollection services)
    {
        services.AddSingleton(new JobHost(AsyncService.Jobs));
        services.AddHostedService<JobWorker>();
        services.AddScoped<AsyncService>();
        // Both interfaces resolve to the same scoped AsyncService within a scope.
        services.AddScoped<IAsyncService>(sp => sp.GetRequiredService<AsyncService>());
        services.AddScoped<IRequestJobProvider>(sp => sp.GetRequiredService<AsyncService>());
        return services;
    }
}
