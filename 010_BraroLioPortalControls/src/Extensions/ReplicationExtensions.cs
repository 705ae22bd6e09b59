using BraroLio.Portal.Controls.ViewModels.Replication;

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
}
