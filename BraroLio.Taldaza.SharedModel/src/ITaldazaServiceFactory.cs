using Microsoft.AspNetCore.Http;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ExternalData;

namespace BraroLio.Taldaza.SharedModel;

/// <summary>
/// Builds ITaldazaService instances. Callers own and dispose the services they create.
/// </summary>
public interface ITaldazaServiceFactory: IDisposable
{
    /// <summary>
    /// These overloads take the HTTP context, organisation code, resource and requested permission;
    /// this one also takes a meter data provider.
    /// </summary>
    ITaldazaService CreateService(HttpContext httpContext, IMeterDataProvider meterDataProvider, string orgCode, string resource,  Permission requestPermission);

    ITaldazaService CreateService(HttpContext httpContext, string orgCode, string resource, Permission requestPermission);

    /// <summary>
    /// Creates a service from an organisation value alone, with no HTTP context or permission.
    /// </summary>
    ITaldazaService CreateService(string org);
}
