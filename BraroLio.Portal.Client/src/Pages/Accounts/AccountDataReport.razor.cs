/*
 * Renders the account data report page as a container holding a breadcrumb trail and a title made
 * from the account number and code. OnParametersSet builds the breadcrumb list, and
 * BuildRenderTree passes that list to the breadcrumb control. Blazor runs OnParametersSet before
 * each render that follows a parameter change, so the trail always matches the current route
 * values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Accounts
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Account/{AccountNumber}/Data/{Code}")]
    public class AccountDataReport : ComponentBase
    {
        [Inject]
        private NavigationManager NavManager { get; set; } = default!;

        [Parameter]
        public required string OrgCode { get; set; } = string.Empty;

        [Parameter]
        public required string AccountNumber { get; set; } = string.Empty;

        [Parameter]
        public required string Code { get; set; } = string.Empty;

        private List<BreadcrumbItem> Breadcrumbs { get; set; } = [];

        /// <summary>
        /// The tree is built by hand. Each sequence number is a fixed literal at its call site so
        /// the renderer can match frames between renders. New frames need their own unused,
        /// unchanging numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<AlsalioBreadCrumb>(2);
                content.AddComponentParameter(3, "Breadcrumbs", Breadcrumbs);
                content.CloseComponent();
                content.AddMarkupContent(4, "\r\n    ");
                content.OpenComponent<AlsalioPageTitle>(5);
                // With AccountNumber 12345 and Code ABC, the title reads "12345: ABC".
                content.AddComponentParameter(6, "Title", $"{AccountNumber}: {Code}");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // The list is rebuilt each time parameters are set, so moving to another account or
            // code on the same component instance refreshes the trail. The last two items pass
            // true as MudBlazor's disabled flag, so they show as plain text instead of links.
            Breadcrumbs = [
                new BreadcrumbItem("Home", NavigationExtensions.GetOrgUrl(NavManager, $"/Home")),
                new BreadcrumbItem("Accounts", NavigationExtensions.GetOrgUrl(NavManager, $"/Accounts")),
                new BreadcrumbItem(AccountNumber, NavigationExtensions.GetOrgUrl(NavManager, $"/Account/{AccountNumber}")),
                new BreadcrumbItem("Data", NavigationExtensions.GetOrgUrl(NavManager, $"/Account/{AccountNumber}"), true),
                new BreadcrumbItem(Code, NavigationExtensions.GetOrgUrl(NavManager, $"/Account/{AccountNumber}"), true)
            ];
        }
    }
}
