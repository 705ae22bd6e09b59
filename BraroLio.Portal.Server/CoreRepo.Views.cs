using System.Reflection;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service;

/// <summary>
/// The views the code reads besides the entity tables, made with the schema: vwReplicationJobNodesView
/// (ReplicationJobNodeService.GetNodeTree), the replication nodes with their type and status names.
/// </summary>
public partial class CoreRepo
{
    public void CreateViews() => Database.ExecuteSqlRaw($"""
        CREATE OR REPLACE VIEW vwReplicationJobNodesView AS
        SELECT n."ReplicationJobNodeId" AS ReplicationJobNodeId, n."ParentReplicationJobNodeId" AS ParentReplicationJobNodeId,
               n."ReplicationNodeTypeId" AS ReplicationNodeTypeId, t.name AS ReplicationNodeTypeName, n."EntityName" AS EntityName,
               n."ReplicationJobStatusId" AS ReplicationJobStatusId, s.name AS ReplicationJobStatusName
        FROM "ReplicationJobNode" n
        LEFT JOIN (VALUES {Names<ReplicationNodeTypes>()}) AS t(id, name) ON t.id = n."ReplicationNodeTypeId"
        LEFT JOIN (VALUES {Names<ReplicationJobStatuses>()}) AS s(id, name) ON s.id = n."ReplicationJobStatusId"
        """);

    // An enum's values with their first declared names, as SQL rows: (1,'Core'),(2,'Org')...
    private static string Names<T>() where T : struct, Enum =>
        string.Join(",", typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
            .DistinctBy(x => Convert.ToInt32(x.GetValue(null)))
            .Select(x => $"({Convert.ToInt32(x.GetValue(null))},'{x.Name}')"));
}
