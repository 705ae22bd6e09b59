namespace BraroLio.Portal.Client.Service.Interfaces;

/// <summary>
/// Lists the data sources a data view may query for an org.
/// </summary>
public interface IStaticDataService
{
    Task<List<string>> GetAvailableDataSource(string org);
}
