/*
 * Creates and lists portal file records, and returns a per-file instance service found by download
 * token or by id. One constructor reads every file and the other reads only files whose
 * organisation has the given code; both read without tracking. CreateAsync checks permissions and
 * validates the request, binds the file to the current organisation, applies the request using
 * only that organisation's users, saves and maps the result. ListAsync fills in defaults, checks
 * permissions and validates, applies a case-insensitive search, and then counts, sorts and pages
 * according to the request flags.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices;

internal class PortalFileService : IPortalFile
{
  private readonly InternalContext _internalContext;
  private readonly IQueryable<PortalFile> _portalFileList;

  internal PortalFileService(InternalContext internalContext)
  {
    _internalContext = internalContext;
    // No organisation filter is applied here, so this query covers files from every organisation.
    _portalFileList = internalContext.CoreRepo.PortalFiles.Items.AsNoTracking();
  }

  internal PortalFileService(InternalContext internalContext, string orgCode)
  {
    _internalContext = internalContext;
    // The filter goes through the Org navigation, so it matches files by organisation code rather
    // than by id.
    _portalFileList = internalContext.CoreRepo.PortalFiles.Items.Where(x => x.Org.OrgCode == orgCode).AsNoTracking();
  }
  public IPortalFileInstance this[string downloadToken] => new PortalFileServiceInstance(downloadToken, _internalContext);

  public IPortalFileInstance this[int id] => new PortalFileServiceInstance(id, _internalContext);

  public async Task<PortalFileDataDto> CreateAsync(PortalFileUpdateDto item)
  {
    _internalContext.ValidatePermissions();
    await new FileUpdateDtoValidator().ValidateAndThrowAsync(item);

    // The organisation must already be resolved on the context, because a null EntityOrg throws at
    // this point.
    var entity = new PortalFile { OrgId = _internalContext.EntityOrg!.OrgId };
    // ApplyTo gets only users from the file's organisation, so it cannot link the file to a user
    // from another organisation.
    item.ApplyTo(entity, _internalContext.CoreRepo.Users.Items.Where(x => x.OrgId == entity.OrgId));
    _internalContext.CoreRepo.PortalFiles.Add(entity);
   

    await _internalContext.CoreRepo.SaveChangesAsync();

    // Only ids are set on the new entity, so Org and User may be null; the ?? fallbacks keep every
    // text field non-null, and Rows and the two flags are fixed defaults.
    return new PortalFileDataDto
    {
      FileId = entity.FileId,
      ContentType = entity.ContentType ?? string.Empty,
      Direction = entity.Direction?.ToString() ?? string.Empty,
      Error = entity.Error ?? string.Empty,
      FileName = entity.FileName ?? string.Empty,
      FileRequestType = entity.FileRequestType ?? string.Empty,
      Format = entity.Format ?? string.Empty,
      LastStatusUpdateUtc = entity.LastStatusUpdateUtc,
      NotCompleted = false,
      ReadyToDownLoad = false,
      OrgName = entity.Org?.OrgName ?? string.Empty,
      Rows = 0,
      Status = entity.Status ?? string.Empty,
      StatusText = entity.Status ?? string.Empty,
      UserName = entity.User?.OrgUserName ?? string.Empty,
      UserIdentifier = entity.User?.OrgUserId ?? string.Empty
    };
  }

  public async Task<QueryResult<PortalFileItemDto>> ListAsync(PortalFileQueryDto queryRequest)
  {
    // A null request is treated as a default query instead of failing.
    queryRequest ??= new PortalFileQueryDto();
    if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
    {
      // When no sort is given, the list defaults to FileId ascending, which gives paging a stable
      // order.
      queryRequest.OrderBy = "FileId ASC";
    }
    // Paging values are copied before validation, so the result's Skip and Take follow the
    // request.
    var result = new QueryResult<PortalFileItemDto>()
    {
      PageSize = queryRequest.PageSize,
      PageNum = queryRequest.PageNum
    };

    _internalContext.ValidatePermissions();
    await new PortalFileDownLoadQueryValidator().ValidateAndThrowAsync(queryRequest);
    // Both the search text and the compared fields are lower-cased, so matching ignores case; an
    // empty search matches every row.
    var search = (queryRequest.Search ?? string.Empty).ToLower();
    var query = _portalFileList.Select(n => new PortalFileItemDto
    {
      FileId = n.FileId,
      FileName = n.FileName,
      StatusText = n.Status,
      Direction = n.Direction,
      FileRequestType = n.FileRequestType,
      OrgId = n.OrgId,
      UserId = n.UserId,
      OrgUserName = n.User.OrgUserName
    }).Where(n => search == "" || (!string.IsNullOrWhiteSpace(n.OrgUserName) && n.OrgUserName.ToLower().Contains(search)) || (!string.IsNullOrWhiteSpace(n.FileName) && n.FileName.ToLower().Contains(search)));

    // NoCount leaves TotalCount unset, and CountOnly returns before any rows are read; with both
    // flags set, neither is filled.
    if (!queryRequest.NoCount)
      result.TotalCount = await query.GetCountAsync();

    if (queryRequest.CountOnly)
      return result;

    // The sort string is parsed by Dynamic LINQ, for example the default "FileId ASC", and then
    // applied before Skip and Take.
    result.Items = await query.OrderBy(queryRequest.OrderBy).Skip(result.Skip()).Take(result.Take()).GetListAsync();

    return result;
  }

  /// <summary>
  /// This overload runs the full list path with default paging and no search.
  /// </summary>
  public Task<QueryResult<PortalFileItemDto>> ListAsync() => ListAsync(new PortalFileQueryDto());

  public MetaData Info() => new()
  {
    EntityName = "PortalFile",
    FileFormats = new[] { "csv" }
  };
  public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
  public Task<PortalFileDataDto> DownLoadAsync(PortalFileQueryDto query) => throw new NotImplementedException();
  public Task<PortalFileDataDto> DownLoadAsync(PortalFileQueryDto query, string? format) => throw new NotImplementedException();
}
