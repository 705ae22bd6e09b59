namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Replication activity, with summaries, remote table names and the nodes listed as top failed
    /// nodes.
    /// </summary>
    public interface IReplicationActivity : IEntity<IReplicationActivityInstance, ReplicationActivityDataDto, ReplicationActivityDataUpdateDto, ReplicationActivityDataQueryDto, ReplicationActivityItemDto>
    { 
        /// <summary>
        /// Get ReplicationActivity and return a summary dto.
        /// </summary>
        /// <returns>ReplicationActivitySummaryDto</returns>
        Task<QueryResult<ReplicationSummaryDto>> GetReplicationActivitySummary(ReplicationSummaryQueryDto queryRequest);

        /// <summary>
        /// Get all the available tables in the remote database.
        /// </summary>
        /// <returns></returns>
        Task<List<string>?> GetRemoteTableNames();

        /// <summary>
        /// Gets the replication activity top nodes.
        /// </summary>
        /// <param name="queryRequest">The query request.</param>
        /// <returns></returns>
        Task<QueryResult<ReplicationFailedNodesDto>> GetReplicationActivityTopNodes(ReplicationTopNodesQueryDto queryRequest);
    }

    /// <summary>
    /// Adds nothing to the base instance contract.
    /// </summary>
    public interface IReplicationActivityInstance: IEntityInstance<ReplicationActivityDataDto, ReplicationActivityDataUpdateDto>
    {

    }
}
