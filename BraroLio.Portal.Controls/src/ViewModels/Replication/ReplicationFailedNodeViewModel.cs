/*
 * Display record for a failed replication node, created from a ReplicationFailedNodesDto by an
 * explicit cast.
 */
using System;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Replication
{
    public class ReplicationFailedNodeViewModel
    {
        /// <summary>
        /// The string defaults only apply to instances made with new. The cast overwrites them with
        /// the DTO's values, which can be null.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string EntityName { get; set; } = string.Empty;
        public string EntityKey { get; set; }= string.Empty;
        public string Message { get; set; } = string.Empty;
        public DateTime Time { get; set; }
        /// <summary>
        /// A null DTO throws NullReferenceException when its members are read.
        /// </summary>
        public static explicit operator ReplicationFailedNodeViewModel(ReplicationFailedNodesDto replicationTopNodeDto)
        {
            return new ReplicationFailedNodeViewModel
            {
                OrgCode = replicationTopNodeDto.OrgCode,
                Type = replicationTopNodeDto.Type,
                EntityName = replicationTopNodeDto.EntityName,
                EntityKey = replicationTopNodeDto.EntityKey,
                Message = replicationTopNodeDto.Message,
                Time = replicationTopNodeDto.Time
            };
        }
    }
}
