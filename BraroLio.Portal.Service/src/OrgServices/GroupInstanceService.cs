/*
 * Resolves a single group in the current organization, limited to what the caller may see, and
 * offers read, update and delete on it, plus sub-services tied to that group. Each constructor
 * builds a deferred query. Admins reach any group of the org by name or id. Other users reach a
 * group by name only if they are a member of it, and by id the constructor throws access denied
 * when they have no membership row. The query runs again in every operation, and its Include
 * chains load the org, the memberships with users and logins, and the grants with their resources.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices
{
  internal class GroupInstanceService : IGroupInstance
  {
    private readonly InternalContext _internalContext;

    private readonly IQueryable<Group> _groups;

    /// <summary>
    /// Users and Grants run the group query each time they are read. First throws when no visible
    /// group matches, which is a different error from the not-found exception that DataAsync
    /// raises.
    /// </summary>
    public IUser Users => new UserService(_internalContext, _groups.First().GroupId);
    public IGrant Grants => new GrantService(_internalContext, x => x.GroupId == _groups.First().GroupId);

    public IMembership Memberships => new MembershipService(_internalContext);
    public IResource Resources => new ResourceService(_internalContext);

    internal GroupInstanceService(string reference, InternalContext internalContext)
    {
      _internalContext = internalContext;

      if (_internalContext.UserItemDto.IsAdmin)
      {
        _groups = GetGroups(_internalContext, x => x.GroupName == reference);
        return;
      }

      var userId = _internalContext.UserItemDto.UserId;

      // For a non-member, the name lookup gives an empty query and no exception, so the failure
      // only shows up when an operation later runs the query.
      _groups = GetGroups(_internalContext, x => x.GroupName == reference && x.Memberships.Any(m => m.UserId == userId));
    }

    internal GroupInstanceService(int groupId, InternalContext internalContext)
    {
      _internalContext = internalContext;

      _groups = GetGroups(_internalContext, x => x.GroupId == groupId);

      if (_internalContext.UserItemDto.IsAdmin)
      {
        _groups = GetGroups(_internalContext, x => x.GroupId == groupId);
        return;
      }
      // The membership check runs against the database inside the constructor, so access denial is
      // raised as soon as the indexer is used, before any operation is called.
      if (_internalContext.CoreRepo.Memberships.Items
        .Any(n => n.UserId == _internalContext.UserItemDto.UserId && n.GroupId == groupId))
      {
        _groups = GetGroups(_internalContext, x => x.GroupId == groupId);
        return;
      }
      throw new AlsalioAccessDeniedException();
    }

    private static IQueryable<Group> GetGroups(InternalContext internalContext, System.Linq.Expressions.Expression<Func<Group, bool>> expression)
    {
      // The org filter comes first so every lookup stays within the current organization; for
      // example, group id 5 belonging to another org yields no row.
      return internalContext.CoreRepo.Groups.Items
        .Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
        .Where(expression)
        .Include(x => x.Org)
        .Include(x => x.Memberships)
        .ThenInclude(x => x.User)
        .ThenInclude(x => x.Login)
        .Include(x => x.Grants)
        .ThenInclude(x => x.Resource);
    }

    public async Task<GroupDataDto> DataAsync()
    {
      _internalContext.ValidatePermissions();

      // An empty query becomes a not-found exception here; otherwise the entity is cast to the
      // DTO.
      return (GroupDataDto)(await _groups.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Group Not Found"));
    }

    public async Task DeleteAsync()
    {
      _internalContext.ValidatePermissions();

      // FirstAsync throws when no group matches, so deleting a missing or hidden group fails
      // before anything is removed.
      var entity = await _groups.FirstAsync();

      _internalContext.CoreRepo.Groups.Delete(entity);

      await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<GroupDataDto> UpdateAsync(GroupUpdateDto item)
    {
      var updateValidator = new GroupUpdateDtoValidator();

      // Input is validated before the permission check and the load, so invalid input fails
      // without a database read.
      await updateValidator.ValidateAndThrowAsync(
        item,
        default
      );

      _internalContext.ValidatePermissions();
      var entity = await _groups.FirstAsync();

      item.ApplyTo(entity);

      _internalContext.CoreRepo.Groups.Update(entity);

      await _internalContext.CoreRepo.SaveChangesAsync();

      // The group is reloaded through DataAsync so the returned DTO reflects the saved state.
      return await DataAsync();
    }
  }
}
