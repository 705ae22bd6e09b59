/*
 * Picks a registered IClientDataService by request type name. IntervalMeterData maps to
 * ClientDataService, and SiteAttributes and LifeSupport map to GeneralSqlClientDataService. The
 * type name is written into ProviderName before the service is returned. An unknown name, or a
 * mapped type that is not among the injected services, throws.
 */
using BraroLio.Portal.Client.Service.Interfaces;

namespace BraroLio.Portal.Client.Service.Implementations;

public class ClientDataServiceFactory : IClientDataServiceFactory
{
    #region fields

    private readonly IEnumerable<IClientDataService> services;

    #endregion

    #region constructors
    public ClientDataServiceFactory(IEnumerable<IClientDataService> clientDataServices)
    {
        services = clientDataServices;
    }

    #endregion

    #region interface

    public IClientDataService GetClientDataService(string type)
    {
        IClientDataService? clientDataService = null;

        switch (type)
        {
            case "IntervalMeterData":
                // The match is on exact runtime type, so subclasses are never chosen. ProviderName
                // is set on the found instance itself, so the value stays for later uses of that
                // same instance.
                clientDataService = services.FirstOrDefault(x => x.GetType() == typeof(ClientDataService));
                if (clientDataService != null)
                    clientDataService.ProviderName = type;
                break;

            case "SiteAttributes":
            case "LifeSupport":
                clientDataService = services.FirstOrDefault(x => x.GetType() == typeof(GeneralSqlClientDataService));
                if (clientDataService != null)
                    clientDataService.ProviderName = type;
                break;
        }

        if (clientDataService == null)
        {
            throw new Exception("No service found for type " + type);
        }
        return clientDataService;
    }
    #endregion
}
