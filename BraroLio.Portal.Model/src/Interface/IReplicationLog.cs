namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The replication log of the core.
/// </summary>
public interface IReplicationLog : IEntity<IReplicationLogInstance, ReplicationLogDataDto, ReplicationLogDataUpdateDto, LogDataQueryDto, ReplicationLogDataItemDto>
{
}
