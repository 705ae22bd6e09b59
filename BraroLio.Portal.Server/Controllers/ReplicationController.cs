/*
 * Serves the replication monitoring screens: job summaries, the job node tree, job instances,
 * failed nodes, activities, remote table names, logs and their downloads. Every action works on
 * the Core services under the one /core/replication resource. Reads share the Read property, while
 * update, delete, enable, suspend and start each build their own service with Write, Delete or
 * Execute. The class has no route of its own, so each action carries its full path, some under
 * api/core and some under api/org/core, and none takes an org from the route.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// Replication monitoring (Portal.Client.Service's PortalReplicationJob, PortalReplicationJobInstance, PortalReplicationActivity and
/// PortalReplicationLog, IService.Core.ReplicationJobNode/ReplicationActivityNode/ReplicationLog); Portal.Client.Service reaches
/// some of them under the org "core".
/// </summary>
[ApiController]
[Authorize]
public class ReplicationController : PortalControllerBase
{
    /// <summary>
    /// This is the only resource in this controller. The actions differ only in the permission
    /// paired with it.
    /// </summary>
    private const string Replication = "/core/replication";

    /// <summary>
    /// This is an expression-bodied property, so each use calls Portal.Create again; nothing is
    /// cached between actions or requests.
    /// </summary>
    private IService Read => Portal.Create((Replication, Permission.Read));

    [HttpGet("api/core/ReplicationJob/Summary")]
    public Task<QueryResult<ReplicationSummaryDto>> JobSummary([FromQuery] ReplicationSummaryQueryDto query) =>
        Read.Core.ReplicationJobNode.GetReplicationJobNodeSummary(query);

    /// <summary>
    /// The defaults apply when the query omits a value: id 0, level 2 and no search. What id 0
    /// selects is up to GetNodeTree.
    /// </summary>
    [HttpGet("api/core/ReplicationJob/GetNodeTree")]
    public Task<List<ReplicationNodeTreeItem>?> NodeTree(int id = 0, int level = 2, string? search = null) =>
        Read.Core.ReplicationJobNode.GetNodeTree(id, level, search);

    [HttpGet("api/core/ReplicationJob/JobInstances")]
    public Task<QueryResult<ReplicationJobInstanceDto>> JobInstances([FromQuery] ReplicationJobInstanceDataQueryDto query) =>
        Read.Core.ReplicationJobNode.GetReplicationJobInstances(query);

    [HttpGet("api/core/ReplicationJob/download")]
    public Task<PortalFileDataDto> JobDownLoad([FromQuery] ReplicationJobDataQueryDto query, string? format) =>
        Read.Core.ReplicationJobNode.DownLoadAsync(query, format);

    /// <summary>
    /// Although named FailedNodes, this is served by the job node service's top-nodes query, under
    /// the api/org/core prefix.
    /// </summary>
    [HttpGet("api/org/core/ReplicationLog/FailedNodes")]
    public Task<QueryResult<ReplicationFailedNodesDto>> FailedNodes([FromQuery] ReplicationTopNodesQueryDto query) =>
        Read.Core.ReplicationJobNode.GetReplicationTopNodes(query);

    [HttpGet("api/core/ReplicationJob/{id:int}")]
    public Task<ReplicationJobDataDto> Node(int id) => Read.Core.ReplicationJobNode[id].DataAsync();

    /// <summary>
    /// Changing a job node needs Write, and deleting one needs Delete, which is checked separately
    /// from Read.
    /// </summary>
    [HttpPut("api/core/ReplicationJob/{id:int}")]
    public Task<ReplicationJobDataDto> UpdateNode(int id, ReplicationJobDataUpdateDto item) =>
        Portal.Create((Replication, Permission.Write)).Core.ReplicationJobNode[id].UpdateAsync(item);

    [HttpDelete("api/core/ReplicationJob/{id:int}")]
    public Task DeleteNode(int id) => Portal.Create((Replication, Permission.Delete)).Core.ReplicationJobNode[id].DeleteAsync();

    [HttpPost("api/core/ReplicationJob/{id:int}/Enable")]
    public Task EnableNode(int id) => Portal.Create((Replication, Permission.Write)).Core.ReplicationJobNode[id].EnableNode();

    /// <summary>
    /// Starting a node is the only action here that asks for Execute. Enable and Suspend ask for
    /// Write.
    /// </summary>
    [HttpPost("api/core/ReplicationJob/{id:int}/Start")]
    public Task StartNode(int id) => Portal.Create((Replication, Permission.Execute)).Core.ReplicationJobNode[id].StartNode();

    [HttpPost("api/core/ReplicationJob/{id:int}/Suspend")]
    public Task SuspendNode(int id) => Portal.Create((Replication, Permission.Write)).Core.ReplicationJobNode[id].SuspendNode();

    [HttpGet("api/org/core/ReplicationActivity")]
    public Task<QueryResult<ReplicationActivityItemDto>> Activities([FromQuery] ReplicationActivityDataQueryDto query) =>
        Read.Core.ReplicationActivityNode.ListAsync(query);

    /// <summary>
    /// This takes no query and returns a possibly null list straight from the activity service.
    /// </summary>
    [HttpGet("api/org/core/ReplicationActivity/GetRemoteTableNames")]
    public Task<List<string>?> RemoteTableNames() => Read.Core.ReplicationActivityNode.GetRemoteTableNames();

    [HttpGet("api/org/core/ReplicationActivity/Summary")]
    public Task<QueryResult<ReplicationSummaryDto>> ActivitySummary([FromQuery] ReplicationSummaryQueryDto query) =>
        Read.Core.ReplicationActivityNode.GetReplicationActivitySummary(query);

    [HttpGet("api/core/ReplicationActivityNode/download")]
    public Task<PortalFileDataDto> ActivityDownLoad([FromQuery] ReplicationActivityDataQueryDto query, string? format) =>
        Read.Core.ReplicationActivityNode.DownLoadAsync(query, format);

    [HttpGet("api/org/core/ReplicationLog")]
    public Task<QueryResult<ReplicationLogDataItemDto>> Logs([FromQuery] LogDataQueryDto query) => Read.Core.ReplicationLog.ListAsync(query);

    [HttpGet("api/core/ReplicationLog/download")]
    public Task<PortalFileDataDto> LogDownLoad([FromQuery] LogDataQueryDto query, string? format) =>
        Read.Core.ReplicationLog.DownLoadAsync(query, format);
}
