/*
 * An org-scoped note with a type, a title, HTML content and a target given as entity type and
 * reference strings. It has audit fields and links to files and to accounts, invoices, payments or
 * statements.
 */
using System;
using System.Collections.Generic;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Note : IOrgEntity
{
    public int Id { get; set; }

    public int OrgId { get; set; }

    public NoteType NoteType { get; set; }

    /// <summary>
    /// EntityType, EntityRef, Title and HtmlContent are non-nullable but have no initializer, so
    /// they are null until assigned.
    /// </summary>
    public string EntityType { get; set; }

    public string EntityRef { get; set; }

    public string Title { get; set; }

    public string HtmlContent { get; set; }

    public string? ExternalRef { get; set; }

    //entity auditing
    public string? CreatedBy { get; set; }

    public DateTime? CreatedDate { get; set; }

    public string? UpdatedBy { get; set; }

    public DateTime? UpdatedDate { get; set; }

    public string? DeletedBy { get; set; }

    public DateTime? DeletedDate { get; set; }

    public string? CreatedByUniqueIdentifier { get; set; }

    public string? UpdatedByUniqueIdentifier { get; set; }

    public string? DeletedByUniqueIdentifier { get; set; }

    public virtual Org? Org { get; set; }

    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();

    public virtual ICollection<NoteLink> NoteLinks { get; set; } = new List<NoteLink>();
}
