/*
 * Lists and edits the users of one group through the shared entity base, with list and entity
 * requests going under that group's users path, while single users are reached organisation-wide
 * by id.
 */
namespace BraroLio.Portal.Client.Service;

using global::Common.Interface;
using global::Common.Interfaces;
using Common.Exceptions;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Interface;

/// <summary>
/// Users of a single group, addressed through the group's users path.
/// </summary>
public class PortalGroupUserService(IHttpClientService httpClient, string orgCode, int groupId)
    : ClientEntityService<
        UserDataDto,
        UserUpdateDto,
        UserUpdateDtoValidator,
        UserUpdateDto,
        UserUpdateDtoValidator,
        UserQueryDto,
        UserQueryRequestValidator,
        UserItemDto
    >(httpClient, orgCode), IUser
{
    private readonly int _groupId = groupId;

    public override string EntityName => "groupuser";
    /// <summary>
    /// For example, org "acme" with group 5 gives "api/org/acme/Group/5/users".
    /// </summary>
    public override string Api => $"api/org/{_orgCode}/Group/{_groupId}/users";

    public IUserInstance this[string name] => throw new NotImplementedException();

    /// <summary>
    /// The id indexer returns a user handle for the whole organisation, not one tied to this group.
    /// </summary>
    public IUserInstance this[int id] => new PortalUserInstance(_httpClient, _orgCode, id);
}
