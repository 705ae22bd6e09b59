namespace BraroLio.Portal.Client.Service;

using global::Common.Interfaces;
using Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

/// <summary>
/// Memberships of a single group; list and entity calls go under that group's memberships path.
/// </summary>
public class PortalGroupMembershipService(IHttpClientService httpClient, string orgCode, int groupId)
    : ClientEntityService<
        MembershipDataDto,
        MembershipUpdateDto,
        MembershipUpdateDtoValidator,
        MembershipUpdateDto,
        MembershipUpdateDtoValidator,
        MembershipQueryDto,
        MembershipQueryRequestValidator,
        MembershipItemDto
    >(httpClient, orgCode), IMembership
{
    private readonly int? _groupId = groupId;

    public override string EntityName => "membership";
    public override string Api => $"api/org/{_orgCode}/Group/{_groupId}/memberships";

    public IMembershipInstance this[string name] => throw new NotImplementedException();

    /// <summary>
    /// A membership is addressed by its id org-wide, whichever group it belongs to.
    /// </summary>
    public IMembershipInstance this[int id] => new MembershipInstance(_httpClient, _orgCode, id);

    /// <summary>
    /// The signed-in user's memberships, from the same "me" route the user service uses.
    /// </summary>
    public Task<QueryResult<MembershipItemDto>> MyMembershipListAsync(MembershipQueryDto queryRequest)
        => new PortalUserInstanceMemberships(_httpClient, _orgCode).MyMembershipListAsync(queryRequest);
    /// <summary>
    /// Bulk creation posts to an organisation-wide path that does not include the group id, so each
    /// item must carry its own group reference.
    /// </summary>
    public async Task CreateBulkAsync(List<MembershipUpdateDto> items)
    {
        await _httpClient.PostAsync($"api/org/{_orgCode}/membership/bulk", items);
    }
}
