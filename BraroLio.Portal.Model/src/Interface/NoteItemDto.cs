/*
 * Note item that an explicit cast builds from a Note entity, turning its nullable strings into
 * empty ones and leaving the organisation code and name unset.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class NoteItemDto
{
    public int Id { get; set; }
    public int OrgId { get; set; }
    /// <summary>
    /// EntityType and EntityRef are non-nullable and start empty, and the cast keeps them that way
    /// by turning a null from the entity into an empty string.
    /// </summary>
    public string EntityType { get; set; } = string.Empty;
    public string EntityRef { get; set; } = string.Empty;
    public NoteType NoteType { get; set; }
    public string? ExternalRef { get; set; }
    public string? Title { get; set; }
    public string CreatedBy { get; set; } = string.Empty;
    public string? UpdatedBy { get; set; }
    public string? OrgCode { get; set; }
    public string? OrgName { get; set; }
    
    public string? CreatedByUniqueIdentifier { get; set; }
    public string? HtmlContent { get; set; }
    /// <summary>
    /// CreatedDate is nullable here, but the cast always gives it a value.
    /// </summary>
    public DateTime? CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }

    public List<PortalFileItemDto>? Files { get; set; }

    /// <summary>
    /// Null strings become empty. A missing CreatedDate is filled with the local time at
    /// conversion, so it can differ from call to call. Files is left null.
    /// </summary>
    public static explicit operator NoteItemDto(Note note)
    {
        // ExternalRef, UpdatedBy, OrgCode and OrgName are not copied, so they stay null after the
        // cast.
        return new NoteItemDto
        {
            Id = note.Id,
            OrgId = note.OrgId,
            EntityRef = note.EntityRef ?? String.Empty,
            EntityType = note.EntityType ?? String.Empty,
            Title = note.Title,
            NoteType = note.NoteType,  
            CreatedByUniqueIdentifier = note.CreatedByUniqueIdentifier,
            CreatedBy = note.CreatedBy ?? String.Empty,
            HtmlContent = note.HtmlContent,
            CreatedDate = note.CreatedDate ?? DateTime.Now,
            UpdatedDate = note.UpdatedDate,
        };
    }

}
