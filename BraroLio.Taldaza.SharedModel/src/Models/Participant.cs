/*
 * A participant within an organisation, identified by code and container, and the parent of
 * reconciliation product mappings; that collection starts empty.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Models;

public class Participant
{
    public int ParticipantId { get; set; }
    public int OrgId { get; set; }
    public string? ParticipantCode { get; set; }
    public string? Container { get; set; }

    public virtual ICollection<ReconciliationProductMapping> ReconciliationProductMappings { get; set; } = new List<ReconciliationProductMapping>();
}
