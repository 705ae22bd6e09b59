/*
 * Fetches a DataResult by posting the account list to an org- and service-scoped endpoint, with
 * the query pairs in the URL. It then adds a timing note and column analysis before returning the
 * result.
 */
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Model.Models.DataServices;
using Microsoft.Extensions.Primitives;


namespace BraroLio.Portal.Client.Service.Implementations;

public class RemoteDataService: IRemoteDataService
{
    private readonly IHttpClientService _httpClientService;

    public RemoteDataService(IHttpClientService httpClientService)
    {
        _httpClientService = httpClientService;
    }

    

    public async Task<DataResult> GetData( string org, string service, IEnumerable<KeyValuePair<string,StringValues>> query, List<string>? accounts = null )
    {
        var url = query.ToQueryString();
        // A null account list is sent as an empty list.
        var data = await _httpClientService.PostAsync<List<string>, DataResult>($"api/org/{org}/data/{service}/?{url}", accounts ?? []);
        // Measured from the result's StartedUtc to the current UTC time.
        var elapsed = (int) DateTime.UtcNow.Subtract(data.StartedUtc).TotalMilliseconds;
        data.Notes.Add(new DataNote("Info", $"Response in {elapsed}ms"));
        
        if (string.IsNullOrWhiteSpace(data.Url)) data.Url = data.Url;
        // Analysis is built only when the first column lacks it. An empty column list skips this
        // step.
        if (data.Columns.Count > 0 && data.Columns[0].Analysis is null)
        {
            data.CreateColumnAnalysis();
        }
        return data;
    }

  
}
