/*
 * Registers the date-time provider and business day calculator as scoped services, one instance
 * per scope, and returns the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Service;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddPortalService(
        this IServiceCollection services)
    {
        services.AddScoped<IDateTimeProvider, DateTimeProvider>();
        services.AddScoped<IBusinessDayCalculator, BusinessDayCalculatorService>();

        return services;
    }
}
