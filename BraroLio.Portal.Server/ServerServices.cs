/*
 * Registers what the portal's Service resolves per request, in one extension method that Program
 * calls after AddCoreServices and AddPortalService. Most registrations are scoped, so each request
 * gets its own instances over the request's ICoreRepo. The registrations that are singletons hold
 * settings or caches that outlive requests. A second, keyed CoreRepo over SQL Server sits beside
 * the PostgreSQL one and is paired with its own keyed IInvoiceDataProvider.
 * FileRequestServiceDependencies hands the file-request providers their services by resolving each
 * one at the moment it is read.
 */
using BraroLio.Portal.Model.Configurations;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.DataServices;
using BraroLio.Portal.Service.FileCreationServices;
using BraroLio.Portal.Service.OrgDbSettings;
using BraroLio.Portal.Service.OrgServices.Files;
using BraroLio.Portal.Service.Resolvers;
using BraroLio.Stubs.AsyncJobs;
using BraroLio.Stubs.Messaging;
using BraroLio.Stubs.CoreMarket;
using BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;
using BraroLio.Stubs.Taldaza;
using BraroLio.Stubs.Taldaza.Controllers;
using Microsoft.EntityFrameworkCore;
using BraroLio.Stubs.MarketPrices;
using BraroLio.Portal.Service.Cache;
using BraroLio.Stubs.Settlements;

namespace BraroLio.Portal.Server;

public static class ServerServices
{
    /// <summary>
    /// What Portal.Service's Service takes from the container besides the Azure and security services
    /// (AddCoreServices) and the date/business-day services (AddPortalService).
    /// </summary>
    public static IServiceCollection AddPortalServer(this IServiceCollection services, IConfiguration config)
    {
        // The section is bound once at startup. A missing section yields a default ServiceSettings
        // instead of null, so PortalServiceFactory's GetRequiredService<ServiceSettings> still
        // succeeds.
        services.AddSingleton(config.GetSection("ServiceSettings").Get<ServiceSettings>() ?? new ServiceSettings());
        services.AddScoped<IOrgSettingFinder, OrgSettingFinder>();
        services.AddScoped<IFileRequestHandlerFactory, FileRequestHandlerFactory>();
        services.AddScoped<IRequestDbProvider, RequestDbProvider>();
        services.AddScoped<IFileRequestServiceDependencies, FileRequestServiceDependencies>();
        services.AddScoped<MasterService>();
        services.AddScoped<IHostResolver, HostResolver>();
        // This is a singleton, so it may take only singletons such as ServiceSettings and never a
        // scoped service.
        services.AddSingleton<ITemplateService, TemplateService>();
        // This is scoped because it reads the scoped ICoreRepo on every call.
        services.AddScoped<IOrgServiceFactory, OrgServiceFactory>();
        services.AddFolderMessaging(config);
        services.AddScoped<ICoreMarketService, CoreMarketService>();
        services.AddTradeFileMarket(config);
        services.AddDataServices(config);
        services.AddAsyncJobs();
        services.AddScoped<IMeterDataProvider, MeterDataProvider>();
        // This follows the same bind-once, default-if-absent rule as ServiceSettings.
        services.AddSingleton(config.GetSection(AzureStorageProviderOptions.SectionName).Get<AzureStorageProviderOptions>() ?? new AzureStorageProviderOptions());
        services.AddTaldaza(config);
        // Portal.Service's billing invoice data: its EF queries read the portal's database; its SQL Server
        // statements (the time series) run on the SQL Server named by ConnectionStrings:Billing.
        services.AddScoped<IInvoiceDataProvider>(sp => new InvoiceDataProvider(sp.GetRequiredService<ICoreRepo>()));
        // This builds a second CoreRepo by hand over SQL Server. It is separate from the
        // PostgreSQL one that AddDbContext registers, so the two never share a connection. Because
        // the container created it, the container disposes it when the scope ends.
        services.AddKeyedScoped(ReconciliationController.SqlServerBilling, (_, _) =>
            new CoreRepo(new DbContextOptionsBuilder<CoreRepo>().UseSqlServer(config.GetConnectionString("Billing")).Options));
        // This resolves the keyed CoreRepo under the same key, so within one scope it shares that
        // scope's SQL Server context. The unkeyed provider registered above reads ICoreRepo
        // instead.
        services.AddKeyedScoped<IInvoiceDataProvider>(ReconciliationController.SqlServerBilling, (sp, key) =>
            new InvoiceDataProvider(sp.GetRequiredKeyedService<CoreRepo>(key)));
        services.AddMemoryCache();
        services.AddSingleton<ICacheManager, CacheManager>();
        services.AddMarketPrices(config);
        services.AddSettlementsStandIn(config);
        return services;
    }
}

/// <summary>
/// The file-request providers' dependencies, each taken from the container when a provider first asks.
/// </summary>
public class FileRequestServiceDependencies(IServiceProvider services) : IFileRequestServiceDependencies
{
    /// <summary>
    /// Each getter resolves again on every read from the injected provider. A scoped service
    /// therefore comes back as the same instance within one request, and a service that is not
    /// registered throws only when its property is read.
    /// </summary>
    public IRequestDbProvider Database => services.GetRequiredService<IRequestDbProvider>();
    public IRequestJobProvider JobSystem => services.GetRequiredService<IRequestJobProvider>();
    public IStorageProvider Storage => services.GetRequiredService<IStorageProvider>();
    public IMeterDataProvider MeterData => services.GetRequiredService<IMeterDataProvider>();
    public AzureStorageProviderOptions AzureStorageProviderOptions => services.GetRequiredService<AzureStorageProviderOptions>();
    public DataServiceRegister DataServiceRegister => services.GetRequiredService<DataServiceRegister>();
}
