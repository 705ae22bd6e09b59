/*
 * Renders a Purchase page whose heading appears only to authorised users. On initialisation it
 * checks access and redirects users who fail the check to the site root. The breadcrumb is
 * untouched on the first render and replaced on each render after it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;

namespace BraroLio.Portal.Client.Pages.Purchase
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Purchase")]
    public class Purchase : MenuPageComponentBase
    {
        protected override async Task OnInitializedAsync()
        {
            // A failed IsValidAccess check triggers the redirect, but base initialisation still
            // runs afterwards.
            if (!await IsValidAccess())
            {
                NavManager?.NavigateTo("/", false, false);
            }

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Only re-renders update the breadcrumb: the trail becomes Home, Purchase and List, and
        /// then SetBreadcrumbVisibility receives false.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Home", $"/Org/{ AppNotifier?.CurrentOrgCode }/Home"),
                    new BreadcrumbItem("Purchase", href: null, disabled: true),
                    new BreadcrumbItem("List", href: null, disabled: true)
                });
                AppNotifier?.SetBreadcrumbVisibility(false);
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Content inside Authorized is built only for an authorised user. With no
            // NotAuthorized fragment, other users get no output from this view.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenComponent<MudContainer>(2);
                content.AddComponentParameter(3, "MaxWidth", MaxWidth.False);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudText>(5);
                    container.AddComponentParameter(6, "Typo", Typo.h4);
                    container.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Purchase")));
                    container.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
