namespace BraroLio.Portal.Client.Service.Interfaces;

/// <summary>
/// Picks the client data service registered for a data provider type.
/// </summary>
public interface IClientDataServiceFactory
{
    IClientDataService GetClientDataService(string type);
}
