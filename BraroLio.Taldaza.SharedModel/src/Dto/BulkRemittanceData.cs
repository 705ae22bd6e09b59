/*
 * Carries one distributor's batch of remittance detail items with its organisation and participant
 * codes; the codes start empty and the list starts empty, not null.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    /// <summary>
    /// Container for bulk remittance operations
    /// </summary>
    public class BulkRemittanceData
    {
        public int DistributorId { get; set; }
        public string OrgCode { get; set; } = string.Empty;
        public string ParticipantCode { get; set; } = string.Empty;
        public List<RemittanceDetailItemDto> RemittanceDetails { get; set; } = new List<RemittanceDetailItemDto>();
    }
}
