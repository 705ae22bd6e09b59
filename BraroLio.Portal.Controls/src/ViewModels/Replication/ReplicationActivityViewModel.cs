/*
 * Display record for one replication activity. It is built from a ReplicationActivityItemDto
 * through an explicit cast that copies each field one to one with no conversion or defaults.
 */
using System;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Replication
{
    public class ReplicationActivityViewModel
    {
        public int ReplicationActivityId { get; set; }
        public int ReplicationJobNodeId { get; set; }
        public string OrgCode { get; set; }
        public ReplicationNodeTypes ParentNodeType { get; set; }
        public ReplicationEntityTypes ParentEntityType { get; set; }
        public string ParentEntityName { get; set; }
        public ReplicationNodeTypes ReplicationNodeType { get; set; }
        /// <summary>
        /// The property has the same name as its enum type, which C# allows. Where a value is
        /// expected, the name refers to the property.
        /// </summary>
        public ReplicationActivityStatuses ReplicationActivityStatuses { get; set; }
        public string RemoteTableName { get; set; }
        public string RemoteKey { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime LastTimeChecked { get; set; }

        /// <summary>
        /// Call it as (ReplicationActivityViewModel)dto. It reads the DTO's members directly, so a
        /// null DTO throws NullReferenceException. String fields carry over as they are, null
        /// included.
        /// </summary>
        public static explicit operator ReplicationActivityViewModel(ReplicationActivityItemDto replicationActivityDto)
        {
            return new ReplicationActivityViewModel
            {
                ReplicationActivityId = replicationActivityDto.ReplicationActivityId,
                ReplicationJobNodeId = replicationActivityDto.ReplicationJobNodeId,
                OrgCode = replicationActivityDto.OrgCode,
                ParentNodeType = replicationActivityDto.ParentNodeType,
                ParentEntityType = replicationActivityDto.ParentEntityType,
                ParentEntityName = replicationActivityDto.ParentEntityName,
                ReplicationNodeType = replicationActivityDto.ReplicationNodeType,
                ReplicationActivityStatuses = replicationActivityDto.ReplicationActivityStatuses,
                RemoteTableName = replicationActivityDto.RemoteTableName,
                RemoteKey = replicationActivityDto.RemoteKey,
                ErrorMessage = replicationActivityDto.ErrorMessage,
                LastTimeChecked = replicationActivityDto.LastTimeChecked
            };
        }

    }
}
