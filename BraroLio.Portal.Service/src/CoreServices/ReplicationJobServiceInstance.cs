/*
 * Reads, edits, deletes, enables, suspends and starts one replication job node, chosen by the id
 * given at construction, through the shared InternalContext. The methods that read or change the
 * node query it afresh by that id, so an instance keeps no entity between calls. UpdateAsync saves
 * its changes and then returns a new read from DataAsync. Deletion works bottom-up: logs and
 * activities are removed and saved first, then child nodes recursively, then the node itself.
 * StartNode only queues a job with the async service and does not touch the database.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.AzureServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.CoreServices
{
    public class ReplicationJobServiceInstance : IReplicationJobInstance
    {
        /// <summary>
        /// Id of the node every call acts on; set once by the constructor and never changed.
        /// </summary>
        private int _id = 0;

        private InternalContext _internalContext;

        /// <summary>
        /// Used twice by StartNode: as the job key passed to StartJobInstance and as JobName inside
        /// the payload.
        /// </summary>
        private const string ReplicationJobName = "ProcessReplicationNode";

        public ReplicationJobServiceInstance(int id, InternalContext internalContext)
        {
            _id = id;
            _internalContext = internalContext;
        }

        public async Task<ReplicationJobDataDto> DataAsync()
        {
            // FirstAsync throws when no node has this id, whereas the other methods either return
            // quietly or throw AlsalioArgumentException. AsNoTracking keeps the read out of the
            // change tracker. The result carries at most the 30 newest logs by ReplicationLogId,
            // with CreatedUtc passed through ConvertUtcToAest. ParentNodeType is cast to a
            // nullable enum so that it comes out null for a node with no parent.
            ReplicationJobDataDto item = await _internalContext.CoreRepo.ReplicationJobNodes.Items.AsNoTracking()
                .Where(x => x.ReplicationJobNodeId == _id)
                .Include(x => x.Org)
                .Include(x => x.ParentReplicationJobNode)
                .Include(x => x.ReplicationActivityNodes)
                .Include(x => x.InverseParentReplicationJobNode)
                .Include(x => x.ReplicationLogs.OrderByDescending(y => y.ReplicationLogId).Take(30))
                .Select(x => new ReplicationJobDataDto
                {
                    ReplicationJobNodeId = x.ReplicationJobNodeId,
                    ParentReplicationJobNodeId = x.ParentReplicationJobNodeId,
                    ParentEntityName = x.ParentReplicationJobNode.EntityName,
                    ParentNodeType = (ReplicationNodeTypes?)x.ParentReplicationJobNode.ReplicationNodeTypeId,
                    NodePriority = x.NodePriority,
                    ReplicationNodeTypeId = x.ReplicationNodeTypeId,
                    OrgId = x.OrgId,
                    OrgCode = x.Org.OrgCode,
                    ReplicationJobStatusId = x.ReplicationJobStatusId,
                    ErrorMessage = x.ErrorMessage,
                    ReplicationEntityTypeId = x.ReplicationEntityTypeId,
                    EntityName = x.EntityName,
                    LastTimeCheckedUtc = x.LastTimeCheckedUtc,
                    LastIntKey = x.LastIntKey,
                    LastTimestamp = x.LastTimestamp,
                    ReplicationLogs = x.ReplicationLogs.OrderByDescending(y => y.ReplicationLogId).Take(30)
                        .Select(y => new ReplicationJobDataDto.LogEntry(y.ReplicationLogId, y.CreatedUtc.ConvertUtcToAest(), y.LogLevel, y.LogMessage)).ToList(),
                    ChildNodes = x.InverseParentReplicationJobNode.Select(y => new ReplicationJobDataDto.ChildNode
                    {
                        ReplicationJobNodeId = y.ReplicationJobNodeId,
                        ReplicationNodeType = y.ReplicationNodeTypeId,
                        Name = y.EntityName,
                        ReplicationJobStatusId = y.ReplicationJobStatusId,
                        ErrorMessage = y.ErrorMessage
                    }).ToList(),
                    ChildActivities = x.ReplicationActivityNodes.Select(y => new ReplicationJobDataDto.ChildActivity
                    {
                        ReplicationActivityNodeId = y.ReplicationActivityNodeId,
                        ReplicationActivityStatuses = y.ReplicationActivityStatusId,
                        ReplicationNodeType = y.ReplicationNodeTypeId,
                        ErrorMessage = y.ErrorMessage,
                        RemoteIntKey = y.RemoteIntKey,
                        RemoteKey = y.RemoteKey,
                        RemoteTableName = y.RemoteTableName
                    })
                    .ToList(),
                }).FirstAsync();

            return item;
        }

        /// <summary>
        /// A null field in the update leaves that value unchanged. Only priority and the two resume
        /// points can be changed here. An unknown id raises AlsalioArgumentException instead of doing
        /// nothing.
        /// </summary>
        public async Task<ReplicationJobDataDto> UpdateAsync(ReplicationJobDataUpdateDto item)
        {
            // The query is tracked, with no AsNoTracking, so the field changes below are written
            // by SaveChangesAsync.
            ReplicationJobNode j = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                .Where(x => x.ReplicationJobNodeId == _id)
                .FirstOrDefaultAsync();

            if (j is null)
            {
                throw new AlsalioArgumentException("Node not found");
            }
            // Each field is applied on its own; for example, Priority = 5 with both resume points
            // null changes only NodePriority.
            if (item.Priority is not null)
            {
                j.NodePriority = item.Priority.Value;
            }
            if (item.LastTimestamp is not null)
            {
                j.LastTimestamp = item.LastTimestamp.Value;
            }
            if (item.LastIntKey is not null)
            {
                j.LastIntKey = item.LastIntKey.Value;
            }
            await _internalContext.CoreRepo.SaveChangesAsync();

            // A second query reads back the saved row together with its logs, children and
            // activities.
            return await DataAsync();
        }


        public async Task DeleteAsync()
        {
            await DeleteAsync(_id);
        }

        /// <summary>
        /// Used recursively, once for each node in the subtree. A missing id, including one already
        /// deleted, does nothing.
        /// </summary>
        private async Task DeleteAsync(int nodeId)
        {
            ReplicationJobNode item = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                .Where(x => x.ReplicationJobNodeId == nodeId)
                .Include(x => x.InverseParentReplicationJobNode)
                .Include(x => x.ReplicationActivityNodes)
                .Include(x => x.ReplicationLogs)
                .FirstOrDefaultAsync();

            if (item != null)
            {
                // ToList copies the collection, so deleting entries never alters the sequence
                // being looped over.
                foreach (var log in item.ReplicationLogs.ToList())
                {
                    _internalContext.CoreRepo.ReplicationLogs.Delete(log);
                }
                foreach (var act in item.ReplicationActivityNodes.ToList())
                {
                    _internalContext.CoreRepo.ReplicationActivityNodes.Delete(act);
                }
                //must save the changes in order to prevent fk errors
                await _internalContext.CoreRepo.SaveChangesAsync();

                // Children are deleted depth first, and each recursive call saves its own changes
                // before this node is removed.
                foreach (var childNode in item.InverseParentReplicationJobNode.ToList())
                {
                    await DeleteAsync(childNode.ReplicationJobNodeId);
                }


                // The node is loaded again after the recursive deletes, so that the removal below
                // acts on the state as it stands now.
                item = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                .Where(x => x.ReplicationJobNodeId == nodeId)
                .Include(x => x.InverseParentReplicationJobNode)
                .Include(x => x.ReplicationActivityNodes)
                .Include(x => x.ReplicationLogs)
                .FirstOrDefaultAsync();

                // This guards the case where the node no longer exists by the time the child
                // deletions have finished.
                if (item != null)
                {
                    _internalContext.CoreRepo.ReplicationJobNodes.Delete(item);

                    await _internalContext.CoreRepo.SaveChangesAsync();
                }
            }

        }

        /// <summary>
        /// This makes the node runnable again: the status goes back to NotStarted, and the error
        /// text and error counter are cleared. An unknown id is ignored.
        /// </summary>
        public async Task EnableNode()
        {
            ReplicationJobNode jobNode = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                .Where(x => x.ReplicationJobNodeId == _id)
                .FirstOrDefaultAsync();
            if (jobNode != null)
            {
                jobNode.ReplicationJobStatusId = ReplicationJobStatuses.NotStarted;
                jobNode.ErrorMessage = null;
                jobNode.ErrorCounter = 0;
                await _internalContext.CoreRepo.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Only the status changes; ErrorMessage and ErrorCounter keep their values, so a later
        /// EnableNode is what clears them.
        /// </summary>
        public async Task SuspendNode()
        {
            ReplicationJobNode jobNode = await _internalContext.CoreRepo.ReplicationJobNodes.Items
                .Where(x => x.ReplicationJobNodeId == _id)
                .FirstOrDefaultAsync();
            if (jobNode != null)
            {
                jobNode.ReplicationJobStatusId = ReplicationJobStatuses.Suspended;
                await _internalContext.CoreRepo.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Each call creates a new Guid, so two calls queue two distinct instances. The node's
        /// existence and status are not checked here.
        /// </summary>
        public async Task StartNode()
        {
            await _internalContext.AsyncService.StartJobInstance(ReplicationJobName, new
            {
                JobName = ReplicationJobName,
                InstanceId = Guid.NewGuid().ToString(),
                ReplicationJobNodeId = _id
            });
        }
    }
}
