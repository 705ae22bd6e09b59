using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using MudBlazor;

namespace BraroLio.Portal.Controls.Extensions;

public static class ReplicationExtensions
{
    /// <summary>
    /// The org codes the summary rows cover, once each in first-seen order: the replication
    /// chart's x labels.
    /// </summary>
    public static string[] ChartLabels(this IEnumerable<ReplicationNodeSummaryViewModel> items)
    {
        return items.Select(x => x.OrgCode).Distinct().ToArray();
    }

    /// <summary>
    /// The nodes of a flat tree listing whose parent is parentId (0: the nodes without a parent), each
    /// with its own children below it, coloured by status.
    /// </summary>
    public static HashSet<ReplicationTreeItemData> GetTree(List<ReplicationNodeTreeItem>? items, int parentId)
    {
        var tree = new HashSet<ReplicationTreeItemData>();
        foreach (var item in (items ?? []).Where(x => (x.ParentReplicationJobNodeId ?? 0) == parentId))
        {
            var node = new ReplicationTreeItemData($"{item.ReplicationNodeTypeName}-{item.EntityName}",
                Icons.Material.Filled.AccountTree, item.ReplicationJobNodeId)
            {
                Color = GetColorForStatus(item.ReplicationJobStatusId),
                TreeItems = GetTree(items, item.ReplicationJobNodeId)
            };
            tree.Add(node);
        }

        return tree;
    }

    /// <summary>
    /// The tree colour of a node status, on the same scale as the child-node colours of the job detail.
    /// </summary>
    public static Color GetColorForStatus(ReplicationJobStatuses status) => status switch
    {
        ReplicationJobStatuses.Completed => Color.Success,
        ReplicationJobStatuses.Failed or ReplicationJobStatuses.HasFailure or ReplicationJobStatuses.Suspended => Color.Error,
        ReplicationJobStatuses.Disabled => Color.Dark,
        ReplicationJobStatuses.NotStarted or ReplicationJobStatuses.Pending => Color.Default,
        _ => Color.Warning
    };
}
