/*
 * Lists organisations and hands out per-organisation clients keyed by name. The API root is
 * overridden to "api/org". ListAsync fills in and validates the query, then calls the HTTP
 * client's anonymous GET variant. The other list calls shown here use the plain GET.
 */
using Common.Exceptions;
using Common.Interface;
using Common.Interfaces;
using System.Threading.Tasks;
using System;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalOrg : ClientEntityService<OrgDataDto, 
    OrgUpdateDto, OrgUpdateDtoValidator, OrgUpdateDto,
    OrgUpdateDtoValidator, OrgQueryDto, QueryRequestValidator<OrgQueryDto>, OrgItemDto>, IOrg
{
    public PortalOrg(IHttpClientService httpClient) : base(httpClient, "org")
    {

    }

    /// <summary>
    /// Each access creates a new PortalOrgInstance for the given name, sharing this object's HTTP
    /// client.
    /// </summary>
    public IOrgInstance this[string name] => new PortalOrgInstance(_httpClient, name);

    public IOrgInstance this[int id] => throw new NotImplementedException();

    public override string EntityName => "org";

    public override string Api => "api/org";

    public override async Task<QueryResult<OrgItemDto>> ListAsync(OrgQueryDto? queryRequest)
    {
        // With no request, an empty OrgQueryDto is built, so the listing uses whatever query
        // string an empty request yields.
        queryRequest ??= new OrgQueryDto();

        await queryRequest.ValidateDto(new QueryRequestValidator<OrgQueryDto>());

        var query = queryRequest.ReadQueryRequest();

        return await _httpClient.GetAsAnonymousAsync<QueryResult<OrgItemDto>>(
            $"{Api}{query.ToQueryString()}");
    }
}
