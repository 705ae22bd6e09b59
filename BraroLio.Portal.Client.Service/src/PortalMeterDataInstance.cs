/*
 * Binds an org code and a name so that DataPoints can pass them, together with the shared HTTP
 * client, to a PortalDataPoints object. That object is created anew on every read of the property.
 */
using System;
using System.Threading.Tasks;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalMeterDataInstance : IMeterDataInstance
{
    private readonly IHttpClientService _httpClient;
    private readonly string _orgCode;
    private readonly string _nmi;

    public PortalMeterDataInstance(IHttpClientService httpClient, string orgCode, string name)
    {
        _httpClient = httpClient;
        _orgCode = orgCode;
        // The name argument is kept as _nmi and later passed on as the third argument to
        // PortalDataPoints.
        _nmi = name;
    }

    public Task<MeterDataDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public Task<MeterDataDataDto> UpdateAsync(MeterDataUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public IDataPoint DataPoints => new PortalDataPoints(_httpClient, _orgCode, _nmi);
}
