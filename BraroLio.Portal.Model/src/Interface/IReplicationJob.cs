namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Replication jobs, their node summaries, runs and node tree.
    /// </summary>
    public interface IReplicationJob : IEntity<IReplicationJobInstance, ReplicationJobDataDto, ReplicationJobDataUpdateDto, ReplicationJobDataQueryDto, ReplicationJobDataItemDto>
    {
        /// <summary>
        /// Gets the replication job node summary.
        /// </summary>
        /// <param name="queryRequest">The query request.</param>
        /// <returns></returns>
        Task<QueryResult<ReplicationSummaryDto>> GetReplicationJobNodeSummary(ReplicationSummaryQueryDto queryRequest);

        /// <summary>
        /// Gets the replication job nodes.
        /// </summary>
        /// <param name="queryRequest">The query request.</param>
        /// <returns></returns>
        Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationTopNodes(ReplicationTopNodesQueryDto queryRequest);


        /// <summary>
        /// Gets the replication job history.
        /// </summary>
        /// <param name="queryRequest">The query request.</param>
        /// <returns></returns>
        Task<QueryResult<ReplicationJobInstanceDto>> GetReplicationJobInstances(ReplicationJobInstanceDataQueryDto queryRequest);

        /// <summary>
        /// Gets the node tree.
        /// </summary>
        /// <param name="id">The start id; 0 = all nodes.</param>
        /// <param name="level">Levels of tree required; 0 = no children returned.</param>
        /// <param name="search">Node name or number to search for.</param>
        /// <returns></returns>
        Task<List<ReplicationNodeTreeItem>?> GetNodeTree(int id = 0, int level = 2, string? search = null);
    }

    /// <summary>
    /// Each call acts on the node of this instance.
    /// </summary>
    public interface IReplicationJobInstance : IEntityInstance<ReplicationJobDataDto, ReplicationJobDataUpdateDto>
    {
        /// <summary>
        /// Enable job for the specified node.
        /// </summary>
        /// <returns>Task.</returns>
        Task EnableNode();

        /// <summary>
        /// Suspend the job for the specified node.
        /// </summary>
        /// <returns>Task.</returns>
        Task SuspendNode();

        /// <summary>
        /// Start the job for specified node.
        /// </summary>
        /// <returns></returns>
        Task StartNode();
    }
}
