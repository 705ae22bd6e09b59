/*
 * Handles reading, editing and soft-deleting one note, chosen by its id, for the current
 * organisation. The constructor builds a query scoped to the context's organisation, the note id
 * and notes not yet deleted. Each method runs that query again, so a note deleted by an earlier
 * call is no longer found. Only the user whose identifier matches the note's creator may update or
 * delete it.
 */
using Common.Exceptions;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

public class NoteInstanceService : INoteInstance
{

  private readonly InternalContext _internalContext;
  /// <summary>
  /// Deferred query that matches at most the one live note with this id in the current
  /// organisation; it runs only when a method awaits it.
  /// </summary>
  private readonly IQueryable<Note> _queryable;

  public NoteInstanceService(int noteId, InternalContext internalContext)
  {
    _internalContext = internalContext;
    _queryable = internalContext.CoreRepo.Notes.Items.Where(x => x.OrgId == internalContext.EntityOrg!.OrgId && x.Id == noteId && x.DeletedDate == null);
  }

  public async Task<NoteDataDto> DataAsync()
  {
    // A missing, deleted or other-organisation note all surface as the same not-found exception.
    return (NoteDataDto)(await _queryable.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Note not found"));
  }

  public async Task<NoteDataDto> UpdateAsync(NoteUpdateDto item)
  {
    var validator = new NoteUpdateDtoValidator();
    var result = validator.Validate(item);
    if (!result.IsValid)
    {
      throw new AlsalioArgumentException(result.GetErrorMessage());
    }
    var entity = await _queryable.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Note not found");
    // The creator check compares unique identifiers, not emails.
    if (entity.CreatedByUniqueIdentifier != _internalContext.EntityLogin.UserIdentifier)
    {
      throw new AlsalioAccessDeniedException();
    }
    // The update stamps are set before the change check, but they are not saved if no field was
    // supplied.
    entity.UpdatedDate = DateTime.UtcNow;
    entity.UpdatedBy = _internalContext.EntityLogin.Email;
    entity.UpdatedByUniqueIdentifier = _internalContext.EntityLogin.UserIdentifier;
    var hasChanges = false;
    if (item.NoteType.HasValue)
    {
      hasChanges = true;
      entity.NoteType = item.NoteType.Value;
    }
    // A null or empty string means "leave unchanged", so these text fields can be replaced but
    // never cleared through this method.
    if (!string.IsNullOrEmpty(item.EntityType))
    {
      hasChanges = true;
      entity.EntityType = item.EntityType;
    }
    if (!string.IsNullOrEmpty(item.HtmlContent))
    {
      hasChanges = true;
      entity.HtmlContent = item.HtmlContent;
    }
    if (!string.IsNullOrEmpty(item.EntityRef))
    {
      hasChanges = true;
      entity.EntityRef = item.EntityRef;
    }
    if (!string.IsNullOrEmpty(item.ExternalRef))
    {
      hasChanges = true;
      entity.ExternalRef = item.ExternalRef;
    }
    if (!string.IsNullOrEmpty(item.Title))
    {
      hasChanges = true;
      entity.Title = item.Title;
    }
    // A request whose fields are all empty is rejected rather than saved with only new update
    // stamps.
    if (!hasChanges)
    {
      throw new AlsalioArgumentException("No changes found");
    }
    await _internalContext.CoreRepo.SaveChangesAsync();
    return (NoteDataDto)entity;
  }

  /// <summary>
  /// Soft delete: the row stays, but setting DeletedDate hides it from this service and from the
  /// note list.
  /// </summary>
  public async Task DeleteAsync()
  {
    // Unlike the other methods, a missing note here raises the invalid-reference exception.
    var entity = await _queryable.FirstOrDefaultAsync() ?? throw new AlsalioInvalidReferenceException("Note not found");
    if (entity.CreatedByUniqueIdentifier != _internalContext.EntityLogin.UserIdentifier)
    {
      throw new AlsalioAccessDeniedException();
    }
    entity.DeletedBy = _internalContext.EntityLogin.Email;
    entity.DeletedDate = DateTime.UtcNow;
    await _internalContext.CoreRepo.SaveChangesAsync();
  }
}
