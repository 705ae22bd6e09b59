/*
 * Handles the memberships of one organisation, passing its code to the base class and building
 * paths from the inherited _orgCode. One type, MembershipUpdateDto, and its validator serve both
 * the create and update slots. The int indexer returns a new MembershipInstance bound to the org
 * code and id. CreateBulkAsync posts a whole list in one request to the org's bulk membership
 * path.
 */
using Common.Interfaces;
using System.Collections.Generic;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalMembershipService : ClientEntityService<MembershipDataDto, MembershipUpdateDto, 
    MembershipUpdateDtoValidator, MembershipUpdateDto, 
    MembershipUpdateDtoValidator, MembershipQueryDto, 
    MembershipQueryRequestValidator, MembershipItemDto>, IMembership
{
    public PortalMembershipService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
    {

    }

    public IMembershipInstance this[string name] => throw new NotImplementedException();

    public IMembershipInstance this[int id] => new MembershipInstance(_httpClient, _orgCode, id);

    public override string EntityName => "membership";
    
    public async Task CreateBulkAsync(List<MembershipUpdateDto> items)
    {
        // The list goes out as given, with no validation on this side, so an empty list still
        // results in a request.
        await _httpClient.PostAsync<List<MembershipUpdateDto>>(
            $"api/org/{_orgCode}/membership/bulk", items);
    }

    public Task<QueryResult<MembershipItemDto>> MyMembershipListAsync(MembershipQueryDto queryRequest)
    {
        throw new NotImplementedException();
    }
}
