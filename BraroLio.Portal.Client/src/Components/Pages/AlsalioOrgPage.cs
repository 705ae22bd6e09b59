/*
 * Page base that shows its content only to users holding one of the given roles, and sends users
 * who fail the inherited access check back to the site root. The check runs once, after the base
 * class has initialised. The content is placed in a full-width MudBlazor container inside an
 * AuthorizeView.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioOrgPage : MenuPageComponentBase
{
    [Parameter] public String Roles { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (!await IsValidAccess())
        {
            // Navigates to "/" without a full page reload and without replacing the history entry.
            // When NavManager is null, the redirect is skipped.
            NavManager?.NavigateTo("/", false, false);
        }

    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(global::Microsoft.AspNetCore.Components.Authorization.AuthorizeView));
        __builder.AddComponentParameter(1, "Roles", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.String>(this.Roles));
        // Only the Authorized fragment is supplied, so this component renders nothing for users
        // outside the given roles.
        __builder.AddAttribute(2, "Authorized", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.Authorization.AuthenticationState>)((context) => (__builder2) => {
            __builder2.OpenComponent(3, typeof(global::MudBlazor.MudContainer));
            __builder2.AddComponentParameter(4, "MaxWidth", global::MudBlazor.MaxWidth.False);
            __builder2.AddAttribute(5, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                if (this.ChildContent != null)
                {
                    __builder3.AddContent(6, this.ChildContent);
                }
                }
            ));
            __builder2.CloseComponent();
            }
        ));
        __builder.CloseComponent();
    }

    
}
