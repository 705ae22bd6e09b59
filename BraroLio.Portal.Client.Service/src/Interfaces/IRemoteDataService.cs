using BraroLio.Portal.Model.Models.DataServices;
using Microsoft.Extensions.Primitives;

namespace BraroLio.Portal.Client.Service.Interfaces;

/// <summary>
/// Runs a named server data service with query arguments and an optional account list.
/// </summary>
public interface IRemoteDataService
{
    Task<DataResult> GetData(string org, string service, IEnumerable<KeyValuePair<string, StringValues>> query, List<string>? accounts = null);
}
