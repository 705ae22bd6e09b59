/*
 * Renders a titled paper holding a read-only data grid of replication node summaries, one row per
 * item. The grid has fixed columns for organisation, type, status and count. The render tree is
 * written by hand, so each column's property expression must match the column's generic value
 * type.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Controls.ViewModels.Replication;

namespace BraroLio.Portal.Controls.Replication
{
    public class ReplicationSummaryGrid : AlsalioControlComponentBase
    {
        [Parameter]
        public List<ReplicationNodeSummaryViewModel> ItemSummary { get; set; }

        [Parameter]
        public string Title { get; set; } =  "Summary";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "pa-2");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(3);
                paper.AddComponentParameter(4, "Typo", Typo.h6);
                paper.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(6, Title);
                }));
                paper.CloseComponent();

                // The grid is fixed at 300px high, with selection off and the page footer hidden.
                // With 50 rows per page, larger lists are split across pages that cannot be
                // reached from this control.
                paper.OpenComponent<AlsalioDataGrid<ReplicationNodeSummaryViewModel>>(8);
                paper.AddComponentParameter(9, "Items", ItemSummary);
                paper.AddComponentParameter(10, "Height", "300px");
                paper.AddComponentParameter(11, "Selection", false);
                paper.AddComponentParameter(12, "HidePageFooter", true);
                paper.AddComponentParameter(13, "RowsPerPage", 50);
                paper.AddAttribute(14, "AlsalioDataGridColumnTemplate", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<PropertyColumn<ReplicationNodeSummaryViewModel, string>>(15);
                    // The explicit cast to Expression is needed because AddComponentParameter
                    // takes object. Without a target type, a lambda cannot be converted to object.
                    columns.AddComponentParameter(16, "Property", (Expression<Func<ReplicationNodeSummaryViewModel, string>>)(x => x.OrgCode));
                    columns.AddComponentParameter(17, "Title", "Org");
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<ReplicationNodeSummaryViewModel, string>>(19);
                    columns.AddComponentParameter(20, "Property", (Expression<Func<ReplicationNodeSummaryViewModel, string>>)(x => x.TypeName));
                    columns.AddComponentParameter(21, "Title", "Type");
                    columns.CloseComponent();

                    columns.OpenComponent<PropertyColumn<ReplicationNodeSummaryViewModel, string>>(23);
                    columns.AddComponentParameter(24, "Property", (Expression<Func<ReplicationNodeSummaryViewModel, string>>)(x => x.StatusName));
                    columns.AddComponentParameter(25, "Title", "Status");
                    columns.CloseComponent();

                    // The column type argument is int here so that it matches the Count property,
                    // unlike the string columns above.
                    columns.OpenComponent<PropertyColumn<ReplicationNodeSummaryViewModel, int>>(27);
                    columns.AddComponentParameter(28, "Property", (Expression<Func<ReplicationNodeSummaryViewModel, int>>)(x => x.Count));
                    columns.AddComponentParameter(29, "Title", "Count");
                    columns.CloseComponent();
                }));
                paper.CloseComponent();
                // The trailing break adds space below the grid, inside the paper.
                paper.AddMarkupContent(30, "<br>");
            }));
            builder.CloseComponent();
        }
    }

}
