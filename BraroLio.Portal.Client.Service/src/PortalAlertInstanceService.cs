/*
 * Client for one alert, built from the org code and either a numeric id or a name. Both
 * constructors hand straight to the generic instance service, which is typed with the alert read
 * DTO, the update DTO and the update validator.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// One alert, addressed as "api/org/{org}/alert/{id}".
/// </summary>
public class PortalAlertInstanceService : ClientEntityInstanceService<AlertDataDto, AlertUpdateDto, AlertUpdateDtoValidator>, IAlertInstance
{
    public PortalAlertInstanceService(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id)
    {
    }

    public PortalAlertInstanceService(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name)
    {
    }

    public override string EntityName => "alert";
}
