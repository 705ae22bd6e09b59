/*
 * Creates notes and lists them with filters and paging for the current organisation, and hands out
 * a per-note service for single-note operations. Every query starts from a base set of the
 * organisation's notes that have no deleted date. Listing first validates the request and returns
 * early on error. It then adds the creator and updater names, applies optional filters, counts the
 * matches, and finally sorts and pages them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace BraroLio.Portal.Service.OrgServices;

public class NoteService(InternalContext internalContext) : INote
{
  private readonly InternalContext _internalContext = internalContext;
  /// <summary>
  /// Base query shared by listing: current organisation only, soft-deleted notes excluded.
  /// </summary>
  private IQueryable<Note> _queryable = internalContext.CoreRepo.Notes.Items.Where(n=>n.OrgId ==internalContext.EntityOrg!.OrgId && !n.DeletedDate.HasValue);

  public INoteInstance this[string name] => throw new NotImplementedException();

  /// <summary>
  /// No lookup happens here; a bad id shows up only when a method is called on the returned
  /// instance.
  /// </summary>
  public INoteInstance this[int id] => new NoteInstanceService(id, _internalContext);

  public async Task<NoteDataDto> CreateAsync(NoteCreateDto item)
  {

    var noteValidator =  new NoteCreateDtoValidator();
    var result = await noteValidator.ValidateAsync(item);
    if (!result.IsValid)
    {
      throw new AlsalioArgumentException(result.GetErrorMessage());
    }
    // The organisation and creator fields come from the login context, never from the request.
    var note = new Note
    {
        NoteType = item.NoteType,
        EntityRef = item.EntityRef,
        EntityType = item.EntityType,
        Title = item.Title,
        HtmlContent = item.HtmlContent,
        ExternalRef = item.ExternalRef,
        OrgId = _internalContext.EntityOrg!.OrgId,
        CreatedBy = _internalContext.EntityLogin.Email,
        CreatedByUniqueIdentifier = _internalContext.EntityLogin.UserIdentifier,
        CreatedDate = DateTime.UtcNow
    };
    _internalContext.CoreRepo.Notes.Add(note);
    await _internalContext.CoreRepo.SaveChangesAsync();
    return (NoteDataDto)note;
  }

  public async Task<QueryResult<NoteItemDto>> ListAsync(NoteQueryDto queryRequest)
  {
    var result = new QueryResult<NoteItemDto>()
    {
      PageSize = queryRequest.PageSize,
      PageNum = queryRequest.PageNum
    };

    

    // Blank or whitespace-only search text is turned into null so it adds no filter below.
    if(string.IsNullOrWhiteSpace(queryRequest.Search))
    {
      queryRequest.Search = null;
    }

    if(queryRequest.FromCreatedDate.HasValue && queryRequest.ToCreatedDate.HasValue)
    {
      // Only the date parts are compared, so a From and To on the same day are accepted whatever
      // their times.
      if(queryRequest.FromCreatedDate.Value.Date > queryRequest.ToCreatedDate.Value.Date)
      {
        result.AddError("From Created Date must be less than or equal to To Created Date", "FromCreatedDate");
      }
    }
    if(!result.IsSuccess)
    {
      // On a validation error the result is returned with its error and no items or count.
      return result;
    }

    // Names are looked up by user identifier within the note's organisation; a note with no
    // matching user, or never updated, gets a null name.
    var query = _queryable.Select(n => new 
    {
        Note = n,
        CreatedByName = _internalContext.CoreRepo.Users.Items.Where(u => u.OrgId == n.OrgId && u.Login.UserIdentifier == n.CreatedByUniqueIdentifier).Select(u => u.OrgUserName).FirstOrDefault(),
        UpdatedByName = _internalContext.CoreRepo.Users.Items.Where(u => u.OrgId == n.OrgId && u.Login.UserIdentifier == n.UpdatedByUniqueIdentifier).Select(u => u.OrgUserName).FirstOrDefault()
    });

    if(queryRequest.Search != null)
    {
      // Exact, case-insensitive match on title, creator name or updater name; it is not a
      // substring search.
      query = query.Where(n => n.Note.Title!.ToLower() == queryRequest.Search.ToLower() || n.CreatedByName.ToLower() == queryRequest.Search.ToLower() || n.UpdatedByName.ToLower() == queryRequest.Search.ToLower());
    }
    
    if(!string.IsNullOrWhiteSpace(queryRequest.EntityType))
    {
      query = query.Where(n => n.Note.EntityType == queryRequest.EntityType);
    }

    if(queryRequest.EntityRefList != null)
    {
      // A null list skips this filter, while an empty list matches no notes.
      query = query.Where(n => queryRequest.EntityRefList.Contains(n.Note.EntityRef));
    }

    if(queryRequest.FromCreatedDate.HasValue)
    {
      // The lower bound keeps any time part, so From at noon excludes notes created that morning.
      query = query.Where(n => n.Note.CreatedDate >= queryRequest.FromCreatedDate);
    }

    if(queryRequest.ToCreatedDate.HasValue)
    {
      // Moving to midnight of the next day and using a strict less-than includes notes created at
      // any time on the To day.
      var toCreatedDateExclusive = queryRequest.ToCreatedDate.Value.Date.AddDays(1);
      query = query.Where(n => n.Note.CreatedDate < toCreatedDateExclusive);
    }
    
    // The total is counted before sorting and paging, so it covers every filtered match, not just
    // one page.
    result.TotalCount = await query.CountAsync();

    var resultQuery = query.Select(n => new NoteItemDto
    {
        Id = n.Note.Id,
        NoteType = n.Note.NoteType,
        EntityType = n.Note.EntityType,
        EntityRef = n.Note.EntityRef,
        ExternalRef = n.Note.ExternalRef,
        Title = n.Note.Title,
        CreatedBy = n.CreatedByName,
        CreatedDate = n.Note.CreatedDate,
        UpdatedBy = n.UpdatedByName,
        UpdatedDate = n.Note.UpdatedDate,
        OrgId = n.Note.Org!.OrgId,
        OrgCode = n.Note.Org.OrgCode,
        OrgName = n.Note.Org.OrgName
    }).OrderByDescending(n =>n.CreatedDate).Skip(result.Skip()).Take(result.Take());

    result.Items = await resultQuery.ToListAsync();

    return result;

  }

  /// <summary>
  /// Lists with the default values of a new NoteQueryDto.
  /// </summary>
  public async Task<QueryResult<NoteItemDto>> ListAsync() => await ListAsync(new NoteQueryDto());

  public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();

  public Task<PortalFileDataDto> DownLoadAsync(NoteQueryDto query) => throw new NotImplementedException();

  public Task<PortalFileDataDto> DownLoadAsync(NoteQueryDto query, string format) => throw new NotImplementedException();

  /// <summary>
  /// Reports that no download file formats are offered for notes.
  /// </summary>
  public MetaData Info() => new ()
  {
      EntityName = "Note",
      FileFormats = []
  };
}
