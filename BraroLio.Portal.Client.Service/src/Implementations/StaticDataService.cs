/*
 * Returns the same two data source names for any organisation, as an already completed task.
 */
using BraroLio.Portal.Client.Service.Interfaces;

namespace BraroLio.Portal.Client.Service.Implementations;

public class StaticDataService: IStaticDataService
{
    public Task<List<string>> GetAvailableDataSource(string org)
    {
        var availableDataSources = new List<string>(2) {"IntervalMeterData", "LifeSupport"};

        return Task.FromResult(availableDataSources);
    }
}
