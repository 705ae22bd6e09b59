/*
 * Maps a Note entity to an outgoing DTO with audit fields, converting some nulls to defaults
 * during the explicit cast.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class NoteDataDto
{
    public int Id { get; set; }
    public int OrgId { get; set; }
    public NoteType NoteType { get; set; }
    public string? EntityType { get; set; }
    public string? EntityRef { get; set; }
    public string? Title { get; set; }
    public string? HtmlContent { get; set; }
    public string? ExternalRef { get; set; }
    public string? CreatedBy { get; set; }
    public string? CreatedByUniqueIdentifier { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? UpdatedBy { get; set; }
    public string? UpdatedByUniqueIdentifier { get; set; }
    public DateTime? UpdatedDate { get; set; }

    public List<PortalFileItemDto>? Files { get; set; }

    /// <summary>
    /// EntityRef, EntityType and CreatedBy turn null into an empty string, while UpdatedBy, Title
    /// and HtmlContent stay null. A missing CreatedDate becomes the local DateTime.Now at cast
    /// time, so two casts of the same note can differ. Files is not set here and stays null.
    /// </summary>
    public static explicit operator NoteDataDto(Note note)
    {
        return new NoteDataDto
        {
            ExternalRef = note.ExternalRef,
            EntityRef = note.EntityRef ?? String.Empty,
            EntityType = note.EntityType ?? String.Empty,
            Id = note.Id,
            OrgId = note.OrgId,
            HtmlContent = note.HtmlContent,
            Title = note.Title,
            NoteType = note.NoteType,    
            CreatedBy = note.CreatedBy ?? String.Empty,
            CreatedDate = note.CreatedDate?? DateTime.Now,
            UpdatedBy = note.UpdatedBy,
            UpdatedDate = note.UpdatedDate,
            CreatedByUniqueIdentifier = note.CreatedByUniqueIdentifier,
            UpdatedByUniqueIdentifier = note.UpdatedByUniqueIdentifier
        };
    }
}
