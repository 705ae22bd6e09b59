/*
 * Fetches meter data for one site of an organisation by posting a data-point query and reading
 * back a data frame.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalDataPoints(IHttpClientService httpClient, string orgCode, string name) : IDataPoint
{
    private readonly IHttpClientService _httpClient = httpClient;
    private readonly string _orgCode = orgCode;
    private readonly string _nmi = name;

#region Implementation of IDataPoint

    public Task<DataFrame> ListAsync(DataPointQueryDto dataPointQueryDto)
    {
        // Org "org1" and name "S1" post to "api/org/org1/site/S1/meterData".
        return _httpClient.PostAsync<DataPointQueryDto, DataFrame>($"api/org/{_orgCode}/site/{_nmi}/meterData", dataPointQueryDto);
    }

#endregion
}
