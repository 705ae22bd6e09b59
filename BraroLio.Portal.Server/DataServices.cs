using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.DataServices;
using BraroLio.Portal.Service.DataServices.Providers;

namespace BraroLio.Portal.Server;

/// <summary>
/// Portal.Service's data services for one request (api/org/{org}/data/..., and the file requests that read
/// interval data): a DataServiceRegister over the portal's account lookup (PortalDataProvider, setting
/// ConnectionStrings:PortalData) with the providers the client asks for by name, each on its own
/// connection string (ConnectionStrings:IntervalMeterData, SiteAttributes, SettlementData, LifeSupport)
/// and checked by the org's security provider. All of them are SQL Server databases. A provider whose
/// database does not answer its check (VerifyDataService) is not registered; the reason is kept under
/// its name.
/// </summary>
public class DataServices
{
    /// <summary>
    /// The LifeSupport grid: the life support registrations of an account and of the accounts under it
    /// in the billing system (GeneralSqlDataProvider binds @AccountNumber).
    /// </summary>
    public const string LifeSupportSql = """
        select a.AccountNumber, s.Nmi as SiteCode, s.SiteName, l.EquipmentType, l.FromDate, l.ToDate
        from finance.Accounts p
        cross apply finance.Account_Hierarchy(p.Id) h
        inner join finance.Accounts a on a.Id = h.AccountId
        inner join market.Sites s on s.Id = a.SiteId
        inner join finance.LifeSupport l on l.AccountId = a.Id
        where p.AccountNumber = @AccountNumber
        """;

    public DataServices(IPortalDataProvider portalData, ICoreRepo coreRepo, IIdentityResolver identityResolver,
        IConfiguration config, ILogger<DataServices> log)
    {
        Register = new DataServiceRegister(portalData, coreRepo, identityResolver);
        IDataServiceProvider[] providers =
        [
            new AlsalioCisMeterServiceProvider(config.GetConnectionString("IntervalMeterData")!),
            new AlsalioSiteAttributeServiceProvider(config.GetConnectionString("SiteAttributes")!),
            new SettlementDataService(config.GetConnectionString("SettlementData")!),
            new GeneralSqlDataProvider(config.GetConnectionString("LifeSupport")!, "LifeSupport", LifeSupportSql, true, false),
        ];
        foreach (var provider in providers)
        {
            provider.DefaultSecurityProvider = Register.OrgSecurityProvider;
            try
            {
                Register.RegisterDataService(provider);
            }
            catch (Exception e)
            {
                Unavailable[provider.Name] = e.Message;
                log.LogWarning("Data service {Name} is not registered: {Reason}", provider.Name, e.Message);
            }
        }
    }

    public DataServiceRegister Register { get; }

    /// <summary>
    /// Providers that failed their check, by name, with the reason.
    /// </summary>
    public Dictionary<string, string> Unavailable { get; } = new(StringComparer.OrdinalIgnoreCase);
}

public static class DataServicesExtensions
{
    public static IServiceCollection AddDataServices(this IServiceCollection services, IConfiguration config) =>
        services.AddSingleton<IPortalDataProvider>(new PortalDataProvider(config.GetConnectionString("PortalData")!))
            .AddScoped<DataServices>()
            .AddScoped(sp => sp.GetRequiredService<DataServices>().Register);
}
