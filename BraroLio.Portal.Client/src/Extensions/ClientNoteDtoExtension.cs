/*
 * Converts notes between API DTOs and NoteViewModel. List items and full note data come in, and
 * update and create DTOs go out. The view model's Subject maps to and from the DTOs' Title, and
 * its InteractionId holds the note's Id.
 */
using BraroLio.Portal.Client.ViewModel.Note;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions;

public static class ClientNoteDtoExtension
{
    /// <summary>
    /// List items carry no HTML body or update details, so those view model fields stay unset. A
    /// null title becomes an empty Subject.
    /// </summary>
    public static NoteViewModel ToNoteViewModel(this NoteItemDto noteItemDto)
    {
        return new NoteViewModel()
        {
            Subject = noteItemDto.Title ?? string.Empty,
            NoteType = noteItemDto.NoteType,
            OrgId = noteItemDto.OrgId,
            EntityRef = noteItemDto.EntityRef,
            EntityType = noteItemDto.EntityType,
            InteractionId = noteItemDto.Id,
            CreatedBy = noteItemDto.CreatedBy,
            CreatedDateTimeUtc = noteItemDto.CreatedDate
        };
    }

    /// <summary>
    /// Full note data also fills HtmlContent, which becomes empty when null, and the UpdatedBy and
    /// UpdatedDateTimeUtc fields.
    /// </summary>
    public static NoteViewModel ToNoteViewModel(this NoteDataDto noteDataDto)
    {
        return new NoteViewModel()
        {
            Subject = noteDataDto.Title ?? string.Empty,
            NoteType = noteDataDto.NoteType,
            OrgId = noteDataDto.OrgId,
            EntityRef = noteDataDto.EntityRef,
            EntityType = noteDataDto.EntityType,
            InteractionId = noteDataDto.Id,
            HtmlContent = noteDataDto.HtmlContent ?? string.Empty,
            CreatedBy = noteDataDto.CreatedBy,
            CreatedDateTimeUtc = noteDataDto.CreatedDate,
            UpdatedBy = noteDataDto.UpdatedBy,
            UpdatedDateTimeUtc = noteDataDto.UpdatedDate ?? null
        };
    }

    /// <summary>
    /// Values pass through as they are, so nulls stay null, unlike in ToNoteCreateDto.
    /// </summary>
    public static NoteUpdateDto ToNoteUpdateDto(this NoteViewModel noteViewModel)
    {
        return new NoteUpdateDto()
        {
            Title = noteViewModel.Subject,
            NoteType = noteViewModel.NoteType,
            EntityRef = noteViewModel.EntityRef,
            EntityType = noteViewModel.EntityType,
            HtmlContent = noteViewModel.HtmlContent,
            ExternalRef = noteViewModel.ExternalRef
        };
    }
    
    /// <summary>
    /// Each null string field becomes an empty string before creation, and NoteType is copied
    /// unchanged.
    /// </summary>
    public static NoteCreateDto ToNoteCreateDto(this NoteViewModel noteViewModel)
    {
        return new NoteCreateDto()
        {
            Title = noteViewModel.Subject ?? "",
            NoteType = noteViewModel.NoteType,
            EntityRef = noteViewModel.EntityRef ?? "",
            EntityType = noteViewModel.EntityType ?? "",
            HtmlContent = noteViewModel.HtmlContent ?? "",
            ExternalRef = noteViewModel.ExternalRef ?? ""
        };
    }
}
