/*
 * An org-scoped label for one entity type, with a name, description, colour, read-only flag and
 * optional owning user. It holds member keys and links to the records it is attached to.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Label
{
    public int LabelId { get; set; }

    public int OrgId { get; set; }

    /// <summary>
    /// Holds a type name that matches a LabelEntityType key, such as one of that class's constants.
    /// </summary>
    public string LabelEntityTypeName { get; set; } = string.Empty;

    public string LabelName { get; set; } = string.Empty;

    public string LabelDescription { get; set; } = string.Empty;

    /// <summary>
    /// Starts as null!, so it stays null until assigned; nothing in this class assigns DefaultColor
    /// to it.
    /// </summary>
    public string Colour { get; set; } = null!;

    public bool ReadOnlyLabel { get; set; }

    public int? OwnerUserId { get; set; }

    public DateTime Created { get; set; }

    public DateTime LastModified { get; set; }

    public LabelEntityType LabelEntityTypeNameNavigation { get; set; } = null!;

    public Org Org { get; set; } = null!;

    public User? OwnerUser { get; set; }

    public List<LabelMember> LabelMembers { get; set; } = new List<LabelMember>();

    public virtual ICollection<LabelLink> LabelLinks { get; set; } = new List<LabelLink>();

    public const string DefaultColor = "#000000";

}
