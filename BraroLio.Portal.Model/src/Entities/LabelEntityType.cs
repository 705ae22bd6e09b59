/*
 * The set of entity type names a label can target, keyed by the name itself, with constants for
 * the Site and Account types.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class LabelEntityType
{
    public const string Site = "Site";
    public const string Account = "Account";

    public string LabelEntityTypeName { get; set; }

    public List<Label> Labels { get; set; } = new List<Label>();
}
