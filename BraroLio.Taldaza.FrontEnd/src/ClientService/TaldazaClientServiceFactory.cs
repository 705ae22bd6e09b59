using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Taldaza.SharedModel;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Builds Taldaza services that call the portal's web API for one organisation. The HTTP context,
/// meter data provider, resource and permission belong to the server side; on the client they are
/// handed on to the org-code overload, and the server checks the permission.
/// </summary>
public class TaldazaClientServiceFactory : ITaldazaServiceFactory
{
    private readonly IHttpClientService _httpClient;

    public TaldazaClientServiceFactory(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    public ITaldazaService CreateService(HttpContext httpContext, IMeterDataProvider meterDataProvider, string orgCode,
        string resource, Permission requestPermission)
    {
        return CreateService(orgCode);
    }

    public ITaldazaService CreateService(HttpContext httpContext, string orgCode, string resource, Permission requestPermission)
    {
        return CreateService(orgCode);
    }

    public ITaldazaService CreateService(string org)
    {
        return new TaldazaClientService(_httpClient, org);
    }

    public void Dispose()
    {
    }
}
