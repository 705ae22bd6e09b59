/*
 * TouClass lookup with a required description and the product mappings that reference it, held in
 * a list that starts empty.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Models;

public class TouClass
{
    public int TouClassId { get; set; }

    public string Description { get; set; } = null!;

    public virtual ICollection<ReconciliationProductMapping> ReconciliationProductMappings { get; set; } = new List<ReconciliationProductMapping>();
}
