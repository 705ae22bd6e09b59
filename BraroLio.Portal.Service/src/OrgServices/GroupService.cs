/*
 * Lists, creates and opens groups of the current organization. The constructor fixes the base
 * query: admins see all of the org's groups, and other users see only groups whose ids come from
 * their own membership rows. ListAsync validates the request, projects to GroupItemDto, filters,
 * optionally counts, then orders and pages. ProcessDownLoad reuses ListAsync for file requests.
 * The indexers hand off to GroupInstanceService, which applies its own access rules.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using System.Text.Json;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices
{
  public class GroupService : IGroup
  {
    private readonly InternalContext _internalContext;

    private readonly IQueryable<Group> _groupList;

    internal GroupService(InternalContext internalContext)
    {
      _internalContext = internalContext;

      if (_internalContext.UserItemDto.IsAdmin)
      {
        _groupList = _internalContext.CoreRepo.Groups.Items
          .Include(x => x.Memberships)
          .AsNoTracking()
          .Where(group => group.OrgId == _internalContext.EntityOrg.OrgId);
      }
      else
      {
        // ToList loads the membership ids once, at construction, so groups the user joins
        // afterwards are not part of this service's list.
        var groupIds = internalContext.CoreRepo.Memberships.Items
          .Where(n => n.UserId == _internalContext.UserItemDto.UserId)
          .Select(n => n.GroupId)
          .ToList();

        _groupList = _internalContext.CoreRepo.Groups.Items
          .Include(x => x.Memberships)
          .AsNoTracking()
          .Where(group => group.OrgId == _internalContext.EntityOrg.OrgId && groupIds.Contains(group.GroupId));
      }
    }

    /// <summary>
    /// The caller-supplied query still gets the org filter, so its results stay within the current
    /// organization.
    /// </summary>
    internal GroupService(InternalContext internalContext, IQueryable<Group> groupList)
    {
      _internalContext = internalContext;

      _groupList = groupList
        .Where(group => group.OrgId == _internalContext.EntityOrg.OrgId);
    }
    public IGroupInstance this[string name]
    {
      get
      {
        // Each indexer read creates a new instance, whose constructor may query the database or
        // throw.
        return new GroupInstanceService(name, _internalContext);
      }
    }

    public IGroupInstance this[int id]
    {
      get
      {
        return new GroupInstanceService(id, _internalContext);
      }
    }

    private IMembership membership => new MembershipService(_internalContext);

    public async Task<GroupDataDto> CreateAsync(GroupUpdateDto item)
    {
      _internalContext.ValidatePermissions();

      var createValidator = new GroupCreateDtoValidator();

      await createValidator.ValidateAndThrowAsync(
        item,
        default
      );

      // check group name exists
      if (await _internalContext.CoreRepo.Groups.Items.AnyAsync(group => group.OrgId == _internalContext.EntityOrg.OrgId && group.GroupName == item.GroupName))
      {
        throw new AlsalioArgumentException("Group name already exists");
      }

      // The entity starts with the current org's id, and the DTO values are then copied onto it.
      var entity = new Group
      {
        OrgId = _internalContext.EntityOrg.OrgId
      };

      item.ApplyTo(entity);

      _internalContext.CoreRepo.Groups.Add(entity);

      // Saving first lets the generated GroupId be used for the membership and the reload below.
      await _internalContext.CoreRepo.SaveChangesAsync();

      // A non-admin creator is added as a member. Without this, the by-name lookup in
      // GroupInstanceService would find nothing for them.
      if (!_internalContext.UserItemDto.IsAdmin)
      {
        MembershipUpdateDto createMembershipItem = new()
        {
          UserId = _internalContext.UserItemDto.UserId,
          GroupId = entity.GroupId,
          GroupName = entity.GroupName
        };

        await membership.CreateAsync(createMembershipItem);
        return await this[entity.GroupName].DataAsync();
      }
      else
      {
        // Admins reload by id, which needs no membership.
        return await this[entity.GroupId].DataAsync();
      }
    }

    public MetaData Info()
    {
      return new MetaData()
      {
        EntityName = "Group",
        FileFormats = ["csv"]
      };
    }

    public async Task<QueryResult<GroupItemDto>> ListAsync(GroupQueryDto? queryRequest)
    {
      // A null request is treated as a default query.
      queryRequest ??= new GroupQueryDto();
      var result = new QueryResult<GroupItemDto>
      {
        PageSize = queryRequest.PageSize,
        PageNum = queryRequest.PageNum
      };

      _internalContext.ValidatePermissions();

      // Validate the query request
      if (queryRequest.IsDownLoad())
        new GroupDownLoadQueryValidator().ValidateAndThrow(queryRequest);
      else
        new GroupQueryRequestValidator().ValidateAndThrow(queryRequest);

      IQueryable<GroupItemDto> source = GroupItemDto.Select(_groupList);

      var filtered = ApplyFilter(source, queryRequest);

      // NoCount skips the count query, and CountOnly returns right after it with no items. With
      // both set, neither the count nor the items are filled.
      if (!queryRequest.NoCount)
      {
        result.TotalCount = await filtered.GetCountAsync();
      }

      if (queryRequest.CountOnly)
        return result;

      IOrderedQueryable<GroupItemDto>? filteredLinq = null;

      // Without OrderBy, rows are sorted by GroupId so paging has a fixed order; otherwise the
      // OrderBy string is parsed by System.Linq.Dynamic.Core.
      if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
      {
        filteredLinq = filtered.OrderBy(x => x.GroupId);
      }
      else
      {
        filteredLinq = filtered.OrderBy(queryRequest.OrderBy);
      }

      // Skip and Take come from the result's PageSize and PageNum.
      IQueryable<GroupItemDto> selected = filteredLinq
      .Skip(result.Skip())
      .Take(result.Take());

      result.Items =  await selected.GetListAsync();

      return result;
    }

    public Task<QueryResult<GroupItemDto>> ListAsync()
    {
      return ListAsync(new GroupQueryDto());
    }

    internal static async Task<List<GroupItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
    {
      var service = new GroupService(internalContext);
      var requestString = fileRequestItem.FileRequestParametersJson ?? string.Empty;

      // Empty or whitespace parameters, or a JSON literal null, fall back to a default query.
      GroupQueryDto downLoadQueryRequest = string.IsNullOrWhiteSpace(requestString)
        ? new GroupQueryDto()
        : JsonSerializer.Deserialize<GroupQueryDto>(requestString) ?? new GroupQueryDto();

      downLoadQueryRequest.SetDownload();

      var groups = await service.ListAsync(downLoadQueryRequest);

      return groups.Items;
    }

    /// <summary>
    /// Filters combine with AND, and each is applied only when its field is set. A non-null but
    /// empty GroupIdList matches no rows, because Contains on an empty list is always false. Where
    /// is a dynamic LINQ string parsed at run time.
    /// </summary>
    internal static IQueryable<GroupItemDto> ApplyFilter(IQueryable<GroupItemDto> source, GroupQueryDto query)
    {
      var filteredSource = source;

      if (!string.IsNullOrWhiteSpace(query.Search))
        filteredSource = filteredSource.Where(x => x.GroupName.Contains(query.Search) || x.OrgCode.Contains(query.Search));

      if (!string.IsNullOrWhiteSpace(query.Where))
        filteredSource = filteredSource.Where(query.Where);

      if (query.GroupIdList != null)
        filteredSource = filteredSource.Where(x => query.GroupIdList.Contains(x.GroupId));
      
      if (!string.IsNullOrWhiteSpace(query.GroupName))
        filteredSource = filteredSource.Where(x => x.GroupName == query.GroupName);

      if (query.GroupType.HasValue)
        filteredSource = filteredSource.Where(x => x.GroupType == query.GroupType);

      return filteredSource;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(GroupQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(GroupQueryDto query, string? format) => throw new NotImplementedException();
  }
}
