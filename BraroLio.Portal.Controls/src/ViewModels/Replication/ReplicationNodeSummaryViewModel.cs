/*
 * Holds a count for one org code, type name and status name, built from a ReplicationSummaryDto by
 * an explicit cast that copies all four fields.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Replication
{
    public class ReplicationNodeSummaryViewModel
    {
        public string OrgCode { get; set; } = string.Empty;
        public string TypeName { get; set; } = string.Empty;
        public string StatusName { get; set; } = string.Empty;
        public int Count { get; set; }
        /// <summary>
        /// A null DTO throws NullReferenceException. Null strings from the DTO replace the empty
        /// defaults.
        /// </summary>
        public static explicit operator ReplicationNodeSummaryViewModel(ReplicationSummaryDto replicationJobNodeSummaryDto)
        {
            return new ReplicationNodeSummaryViewModel
            {
                OrgCode = replicationJobNodeSummaryDto.OrgCode,
                TypeName = replicationJobNodeSummaryDto.TypeName,
                StatusName = replicationJobNodeSummaryDto.StatusName,
                Count = replicationJobNodeSummaryDto.Count
            };
        }
    }
}
