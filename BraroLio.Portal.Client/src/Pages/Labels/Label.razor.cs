/*
 * Renders a label details page addressed by org code, entity type and label id. It sets a
 * four-step breadcrumb when it initialises, then shows a paper panel with static markup and one
 * button. The button calls GoToEntity, which opens the entity list for that org and entity type,
 * filtered by a Labels query value.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Labels
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Labels/{EntityType}/{LabelId}")]
    public class Label : MenuPageComponentBase
    {
        /// <summary>
        /// Bound from the {EntityType} route segment and used twice: as breadcrumb text and as the
        /// path segment GoToEntity navigates to.
        /// </summary>
        [Parameter]
        public string EntityType { get; set; }
        [Parameter]
        public string LabelId { get; set; }

        /// <summary>
        /// The breadcrumb is set before base initialisation runs. With EntityType sites and LabelId
        /// 42 under org ABC, the trail is Home (/Org/ABC/Home), Labels (disabled), sites
        /// (/Org/ABC/Labels/sites) and 42 (disabled). The org code here comes from AppNotifier, not
        /// from the route.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Home", $"/Org/{ AppNotifier?.CurrentOrgCode }/Home"),
                new BreadcrumbItem("Labels", href: null, disabled: true),
                new BreadcrumbItem(string.IsNullOrWhiteSpace(EntityType) ? string.Empty : EntityType, $"/Org/{ AppNotifier?.CurrentOrgCode }/Labels/{EntityType}"),
                new BreadcrumbItem(string.IsNullOrWhiteSpace(LabelId) ? string.Empty : LabelId, href: null, disabled: true)
            });

            await base.OnInitializedAsync();

        }

        /// <summary>
        /// Navigates on the client without a forced reload and adds a history entry. For example,
        /// OrgCode ABC, EntityType sites and id 7 give /Org/ABC/sites?Labels=7.
        /// </summary>
        private Task GoToEntity(string id)
        {
            NavManager?.NavigateTo($"/Org/{OrgCode}/{EntityType}?Labels={id}", false, false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can diff frames between renders.
        /// Each Open call is matched by a Close call in nesting order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(2);
                content.AddComponentParameter(3, "Style", "height: 600px; background-color: #ecedee; margin: 12px 0; padding: 20px");
                content.AddComponentParameter(4, "Elevation", 0);
                content.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.AddMarkupContent(6, "\r\n        Label Details<br>\r\n        <br>\r\n        Label Preview<br>\r\n        Label Name:string (Disable Save Change button if empty)<br>\r\n        Description: string (Optional)<br>\r\n        Color Picker<br>\r\n        Cancel Button (Clear all field and close)<br>\r\n        Save Change Label Button (Create Label API)\r\n        <br>\r\n        Hyperlink to open Entity Grid (eg. org/sites) with filter\r\n        ");
                    paper.OpenComponent<MudButton>(7);
                    paper.AddComponentParameter(8, "Color", Color.Primary);
                    paper.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToEntity("LabelId123")));
                    paper.AddAttribute(10, "ChildContent", (RenderFragment)(button => button.AddContent(11, "GoToEntity")));
                    paper.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
