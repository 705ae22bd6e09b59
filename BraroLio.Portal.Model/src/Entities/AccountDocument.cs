/*
 * A document filed against an account and an org. It records its type, an optional payment amount,
 * who created it and when, and a list of attached file links. It implements the creation-audit and
 * org-scoping interfaces through its CreatedBy, CreatedName, CreatedUtc and OrgId members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;
/// <summary>
/// A document filed against an account, with any files attached to it.
/// </summary>
public class AccountDocument(): ICreatedBy, IOrgEntity
{
    public const string TABLE_NAME = "AccountDocuments";

    public int Id { get; set; }

    public Enums.AccountDocumentType DocumentType { get; set; }

    /// <summary>
    /// Description is capped at 1000 characters. It is declared non-nullable but is set with null!
    /// and no default, so callers must assign it before saving.
    /// </summary>
    [MaxLength(1000)]
    public string Description { get; set; } = null!;

    public decimal? PaymentAmount { get; set; }


    public int AccountId { get; set; }

    public virtual Account Account { get; set; } = null!;


    public int OrgId { get; set; }
    public virtual Org Org { get; set; } = null!;


    /// <summary>
    /// Both audit name fields are optional and capped at 255 characters each.
    /// </summary>
    [MaxLength(255)]
    public string? CreatedBy { get; set; }

    [MaxLength(255)]
    public string? CreatedName { get; set; }
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// Starts as an empty list, so files can be added to a new document directly.
    /// </summary>
    public virtual List<FileLink> Files { get; set; } = new List<FileLink>();
}
