/*
 * Lists and creates organisations, and hands out an organisation-scoped instance by code. The
 * string indexer builds an OrgServiceInstance on the same shared context, and its constructor
 * writes the resolved organisation and user onto that context. Listing sees only organisations not
 * flagged as portal core. Creation checks admin rights, validates the request, rejects a code
 * already in use by any organisation and then saves.
 */
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;
public class OrgService : IOrg
{
  private readonly InternalContext _internalContext;
  private readonly IQueryable<Org> _orgs;
  internal OrgService(InternalContext internalContext)
  {
    _internalContext = internalContext;
    // Portal-core organisations are filtered out once here, and ListAsync builds its search, count
    // and paging on top of this query.
    _orgs = _internalContext.CoreRepo.Orgs.Items.Where(x => x.IsPortalCore == false);
  }

  /// <summary>
  /// Every access builds a new instance, and its constructor overwrites EntityOrg and UserItemDto
  /// on the shared context, so other holders of that context then see this organisation.
  /// </summary>
  public IOrgInstance this[string name] => new OrgServiceInstance(name, _internalContext);

  public IOrgInstance this[int id] => throw new NotImplementedException();

  /// <summary>
  /// Portal admins only; the org code must not be taken already.
  /// </summary>
  public async Task<OrgDataDto> CreateAsync(OrgUpdateDto item)
  {
    if (!_internalContext.EntityLogin.IsAlsalioAdmin)
      throw new AlsalioAccessDeniedException();
    await new OrgUpdateDtoValidator().ValidateAndThrowAsync(item);
    // The check runs against all organisations, including portal-core ones that ListAsync never
    // shows, so a hidden code still counts as taken.
    if (await _internalContext.CoreRepo.Orgs.Items.AnyAsync(x => x.OrgCode == item.OrgCode))
      throw new AlsalioArgumentException($"Org code '{item.OrgCode}' already exists");

    // The database and service fields start as empty strings; only the code and name come from the
    // request.
    var org = new Org { OrgCode = item.OrgCode, OrgName = item.OrgName, MasterDb = string.Empty, ServiceCode = string.Empty, OrgDb = string.Empty };
    _internalContext.CoreRepo.Orgs.Add(org);
    await _internalContext.CoreRepo.SaveChangesAsync();
    // OrgId is read after SaveChangesAsync, so it carries whatever value the save assigned.
    return new OrgDataDto { OrgId = org.OrgId, OrgCode = org.OrgCode, OrgName = org.OrgName };
  }

  public Task<PortalFileDataDto> DownLoadAsync()
  {
    throw new NotImplementedException();
  }

  public Task<PortalFileDataDto> DownLoadAsync(OrgQueryDto query)
  {
    throw new NotImplementedException();
  }

  public Task<PortalFileDataDto> DownLoadAsync(OrgQueryDto query, string format)
  {
    throw new NotImplementedException();
  }

  public MetaData Info()
  {
    throw new NotImplementedException();
  }

  public async Task<QueryResult<OrgItemDto>> ListAsync(OrgQueryDto queryRequest)
  {
    var result = new QueryResult<OrgItemDto>(queryRequest);
    var filtered = _orgs.Select(x => new OrgItemDto
    {
      OrgId = x.OrgId,
      OrgCode = x.OrgCode,
      OrgName = x.OrgName
    });
    if (!string.IsNullOrWhiteSpace(queryRequest.Search))
      filtered = filtered.Where(x => x.OrgCode.Contains(queryRequest.Search) || x.OrgName.Contains(queryRequest.Search));
    // The count is taken after the search filter but before paging, so TotalCount is the number of
    // matches, not the page size.
    result.TotalCount = await filtered.CountAsync();
    // A non-empty OrderBy is parsed by Dynamic LINQ, for example "OrgName DESC"; with no OrderBy
    // the rows are sorted by OrgCode so paging is stable.
    var ordered = string.IsNullOrWhiteSpace(queryRequest.OrderBy) ? filtered.OrderBy(x => x.OrgCode) : filtered.OrderBy(queryRequest.OrderBy);
    result.Items = await ordered.Skip(result.Skip()).Take(result.Take()).ToListAsync();
    return result;
  }

  public Task<QueryResult<OrgItemDto>> ListAsync()
  {
    throw new NotImplementedException();
  }
}
