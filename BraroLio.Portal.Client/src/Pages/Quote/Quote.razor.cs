/*
 * Renders a Quote page whose heading appears only to authorised users. It runs no access check of
 * its own and simply defers to the base class on initialisation. The first render leaves the
 * breadcrumb alone, and each later render sets it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;

namespace BraroLio.Portal.Client.Pages.Quote
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Quote")]
    public class Quote : MenuPageComponentBase
    {
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// On every render after the first, the trail becomes Home, Quote and List, and the
        /// breadcrumb is then passed false for visibility.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender)
            {
                AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Home", $"/Org/{ AppNotifier?.CurrentOrgCode }/Home"),
                    new BreadcrumbItem("Quote", href: null, disabled: true),
                    new BreadcrumbItem("List", href: null, disabled: true)
                });
                AppNotifier?.SetBreadcrumbVisibility(false);
            }

            return base.OnAfterRenderAsync(firstRender);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The heading inside Authorized is built only for an authorised user. There is no
            // NotAuthorized content, so nothing renders for anyone else.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => content =>
            {
                content.OpenComponent<MudContainer>(2);
                content.AddComponentParameter(3, "MaxWidth", MaxWidth.False);
                content.AddAttribute(4, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenComponent<MudText>(5);
                    container.AddComponentParameter(6, "Typo", Typo.h4);
                    container.AddAttribute(7, "ChildContent", (RenderFragment)(text => text.AddContent(8, "Quote")));
                    container.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
