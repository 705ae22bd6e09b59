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
    /// <summary>
    /// Bulk creation posts to an organisation-wide path that does not include the group id, so each
    /// item must carry its own group reference.
    /// </summary>
    public async Task CreateBulkAsync(List<MembershipUpdateDto> items)
    {
        await _httpClient.PostAsync($"api/org/{_orgCode}/membership/bulk", items);
    }
}
