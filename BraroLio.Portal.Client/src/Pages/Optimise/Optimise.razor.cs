/*
 * Renders an Optimise page whose heading appears only to authorised users. On initialisation it
 * checks access and sends users who fail the check to the site root. The first render leaves the
 * breadcrumb alone, and each later render replaces it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;

namespace BraroLio.Portal.Client.Pages.Optimise
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Optimise")]
    public class Optimise : MenuPageComponentBase
    {
        protected override async Task OnInitializedAsync()
        {
            // When IsValidAccess returns false, the redirect is issued but initialisation still
            // goes on into the base class.
            if (!await IsValidAccess())
            {
                NavManager?.NavigateTo("/", false, false);
            }

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Every render after the first sets the trail to Home, Optimise and List. It then passes
        /// false to SetBreadcrumbVisibility.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Home", $"/Org/{ AppNotifier?.CurrentOrgCode }/Home"),
                    new BreadcrumbItem("Optimise", href: null, disabled: true),
                    new BreadcrumbItem("List", href: null, disabled: true)
                });
                AppNotifier?.SetBreadcrumbVisibility(false);
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The Authorized fragment renders only for an authorised user. No NotAuthorized
            // content is set, so anyone else sees nothing from this view.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenComponent<MudContainer>(2);
                content.AddComponentParameter(3, "MaxWidth", MaxWidth.False);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudText>(5);
                    container.AddComponentParameter(6, "Typo", Typo.h4);
                    container.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Optimise")));
                    container.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
