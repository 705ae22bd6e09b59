/*
 * Shows a titled card holding a timeline with one entry per CaseItem in History, in list order.
 * Each entry's dot colour comes from GetCaseHistoryCssColor, grey for items without a case number
 * and otherwise chosen by run status. The body, built by BuildCaseItem, shows the description, a
 * clickable "Case N" text when a case number exists, and a due line from BuildDueDate. Clicking
 * the case text loads the item's Href as a full page through the injected NavigationManager.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Settlements.FrontEnd.Components;
using BraroLio.Settlements.FrontEnd.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents
{
    [Authorize]
    public class CaseHistory : ComponentBase
    {
        /// <summary>
        /// Used only to follow a case link; see OnCaseUrlClick.
        /// </summary>
        [Inject]
        private NavigationManager _nav { get; set; }

        /// <summary>
        /// Has no default, so a parent that omits it leaves it null and the render loop throws
        /// NullReferenceException; EditorRequired only warns at design time.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public List<CaseItem> History { get; set; }

        [Parameter]
        public string Title { get; set; } = "Case History";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSettlementCard>(0);
            builder.AddComponentParameter(1, "Text", Title);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<MudTimeline>(3);
                cardBuilder.AddComponentParameter(4, "TimelinePosition", TimelinePosition.Start);
                cardBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(timelineBuilder =>
                {
                    foreach (var item in History)
                    {
                        timelineBuilder.OpenComponent<MudTimelineItem>(6);
                        // The hex colour is placed straight into the inline style of the timeline
                        // dot.
                        timelineBuilder.AddComponentParameter(7, "DotStyle", "background-color: " + GetCaseHistoryCssColor(item) + ";");
                        // The lambda captures the loop's item; C# gives each foreach iteration a
                        // fresh variable, so each entry renders its own case.
                        timelineBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(itemBuilder => BuildCaseItem(itemBuilder, item)));
                        timelineBuilder.CloseComponent();
                    }
                }));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildCaseItem(RenderTreeBuilder builder, CaseItem item)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Row", false);
            builder.AddComponentParameter(2, "AlignItems", (AlignItems?)AlignItems.Start);
            builder.AddComponentParameter(3, "Spacing", 0);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenElement(5, "div");
                stackBuilder.AddAttribute(6, "style", "display:flex; flex-direction:row;");
                stackBuilder.OpenElement(7, "span");
                stackBuilder.AddAttribute(8, "style", "margin-right:10px");
                stackBuilder.AddContent(9, item.Description);
                stackBuilder.CloseElement();
                // A case number of 0 still shows the link text, though GetCaseHistoryCssColor
                // gives that entry the grey dot.
                if (item.SettlementCase.HasValue)
                {
                    stackBuilder.OpenComponent<MudText>(10);
                    stackBuilder.AddComponentParameter(11, "Typo", Typo.body1);
                    // The callback hands this item's Href to OnCaseUrlClick.
                    stackBuilder.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCaseUrlClick(item.Href)));
                    stackBuilder.AddComponentParameter(13, "Color", Color.Info);
                    stackBuilder.AddComponentParameter(14, "Style", "cursor: pointer;");
                    stackBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(16, "Case ");
                        textBuilder.AddContent(17, item.SettlementCase);
                    }));
                    stackBuilder.CloseComponent();
                }
                stackBuilder.CloseElement();

                stackBuilder.OpenComponent<MudText>(18);
                stackBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(dueBuilder => BuildDueDate(dueBuilder, item)));
                stackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private static void BuildDueDate(RenderTreeBuilder builder, CaseItem item)
        {
            // A due line appears whenever there is a case number, even if DueDate was never set
            // and prints as the minimum date; without a case number it appears only for a date
            // after DateTime.MinValue.
            if (item.SettlementCase.HasValue || (item != null && item.DueDate > DateTime.MinValue))
            {
                builder.OpenElement(0, "span");
                builder.AddContent(1, "Due ");
                // Prints the abbreviated day name, two-digit day, abbreviated month name and
                // four-digit year, using the current culture.
                builder.AddContent(2, $"{item.DueDate:ddd dd-MMM-yyyy}");
                builder.CloseElement();
            }
        }

        private void OnCaseUrlClick(string href)
        {
            // forceLoad is true, so the browser loads the target as a new page instead of using
            // Blazor's client-side routing.
            _nav.NavigateTo(href, true);
        }

        /// <summary>
        /// A missing or zero case number gives grey; otherwise the run status picks the colour,
        /// with PreFinal and any status not listed sharing white.
        /// </summary>
        private string GetCaseHistoryCssColor(CaseItem item)
        {
            if (item.SettlementCase == null || item.SettlementCase == 0)
            {
                return "#E3E3E3";
            }

            switch (item.RunStatusCode)
            {
                case SettlementRunStatus.PreFinal:
                    return "#FFFFFF";
                case SettlementRunStatus.Revision:
                    return "#FFD41E";
                case SettlementRunStatus.Withdrawn:
                    return "#FF32C6";
                case SettlementRunStatus.Interim:
                    return "#C1EE41";
                case SettlementRunStatus.MpbNetReversal:
                    return "#B368E7";
                case SettlementRunStatus.Replacement:
                    return "#00C1FF";
                default:
                    return "#FFFFFF";
            }
        }
    }
}
