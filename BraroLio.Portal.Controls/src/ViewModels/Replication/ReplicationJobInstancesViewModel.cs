/*
 * Display record for one replication job instance, built from a ReplicationJobInstanceDto by an
 * explicit cast. The Is* flags classify the Status text by comparing it with the strings
 * GetDescription() returns for JobInstanceStatus values.
 */
using System;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Replication
{
    public class ReplicationJobInstancesViewModel
    {
        public string JobName { get; set; } = string.Empty;
        public string JobInstanceId { get; set; } = string.Empty;
        public DateTime? Created { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string Status { get; set; } = string.Empty;
        public double Duration { get; set; }
        public string ParentInstanceId { get; set; } = string.Empty;
        public string ParentName { get; set; } = string.Empty;
        /// <summary>
        /// The comparison is an exact, case-sensitive string match. A status that matches none of
        /// the strings leaves every flag false. Starting counts as both running and pending.
        /// </summary>
        public bool IsRunning => Status == JobInstanceStatus.Started.GetDescription() || Status == JobInstanceStatus.Starting.GetDescription();
        /// <summary>
        /// Failed and Unknown count as both completed and failed, so IsCompleted covers success and
        /// failure alike. Suspended is in neither group.
        /// </summary>
        public bool IsCompleted => Status == JobInstanceStatus.Completed.GetDescription() || Status == JobInstanceStatus.Failed.GetDescription() || Status == JobInstanceStatus.Unknown.GetDescription();
        public bool IsFailed => Status == JobInstanceStatus.Failed.GetDescription() || Status == JobInstanceStatus.Unknown.GetDescription();
        public bool IsSuccess => Status == JobInstanceStatus.Completed.GetDescription();
        public bool IsPending => Status == JobInstanceStatus.Starting.GetDescription();
        public bool IsSuspended => Status == JobInstanceStatus.Suspended.GetDescription();
        /// <summary>
        /// The cast does not set Count, so it stays 0 unless assigned afterwards.
        /// </summary>
        public int Count { get; set; }
        public static explicit operator ReplicationJobInstancesViewModel(ReplicationJobInstanceDto replicationJobInstanceDto)
        {
            return new ReplicationJobInstancesViewModel
            {
                JobName = replicationJobInstanceDto.JobName,
                JobInstanceId = replicationJobInstanceDto.JobInstanceId,
                Created = replicationJobInstanceDto.Created,
                LastUpdated = replicationJobInstanceDto.LastUpdated,
                Status = replicationJobInstanceDto.Status,
                Duration = replicationJobInstanceDto.Duration,
                ParentInstanceId = string.IsNullOrEmpty(replicationJobInstanceDto.ParentInstanceId) ? " " : replicationJobInstanceDto.ParentInstanceId,
                ParentName = string.IsNullOrEmpty(replicationJobInstanceDto.ParentName) ? " " : replicationJobInstanceDto.ParentName
            };
            }
    }
}
