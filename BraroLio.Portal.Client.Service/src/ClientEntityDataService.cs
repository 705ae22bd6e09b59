/*
 * Fetches one dashboard model of type T over HTTP with a GET whose route is built from the org
 * code, the derived class's entity name, the instance name and the data type.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Service;

public abstract class ClientEntityDataService<T>(IHttpClientService httpClient, string orgCode, string name, Enum dataType)
    : IDataProvider where T : BaseDashboardModel
{
    public abstract string EntityName { get; }
    /// <summary>
    /// For a defined enum member, ToString gives the member's name, so the last segment is that
    /// name rather than a number.
    /// </summary>
    public virtual string Api => $"api/org/{orgCode}/{EntityName}/{name}/data/{dataType.ToString()}";

    public async Task<BaseDashboardModel> Execute(Dictionary<string, string> parameters)
    {
        return await httpClient.GetAsync<T>(Api);
    }
}
