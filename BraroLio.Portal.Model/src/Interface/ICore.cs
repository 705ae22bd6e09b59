using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// This interface represents the Alsalio Core module. 
/// </summary>
/// <remarks>
/// This interface allows us to expose some of the core and administration services in Alsalio.
/// </remarks>
public interface ICore
{
    ILogin Login { get; }
    IResource Resource { get; }
    IEvent Event { get; }
    IAddress Address { get; }

    /// <summary>
    /// Replication job and activity nodes are exposed separately from the replication log.
    /// </summary>
    IReplicationJob ReplicationJobNode { get; }

    IReplicationActivity ReplicationActivityNode { get; }

    IReplicationLog ReplicationLog { get; }
    IAsyncJob AsyncJob { get; }
    IMarket Market { get; }

    /// <summary>
    /// Progressive purchasing products and product periods.
    /// </summary>
    IPpProduct PpProduct { get; }
    IPpProductPeriod PpProductPeriod { get; }
}
