namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// One replication log entry.
/// </summary>
public interface IReplicationLogInstance : IEntityInstance<ReplicationLogDataDto, ReplicationLogDataUpdateDto>
{
}
