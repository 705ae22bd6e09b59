/*
 * Renders an authorized page in the menu layout that wraps a fixed heading inside
 * AlsalioSecurePage. It passes the org code, the resource path "/org/user" and Permission.All as
 * that component's parameters. The org code is assigned during initialization, which runs before
 * the first render reads it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.Developer
{
    [Authorize]
    [Authorize]
    [Route("/Orgs/Developer/SampleAlsalioOrgPage")]
    [Layout(typeof(MenuLayout))]
    public class SampleAlsalioOrgPage : MenuPageComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/user");
            builder.AddComponentParameter(3, "Permission", Permission.All);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(5, "<h3>3. Sample Org Page</h3>");
            }));
            builder.CloseComponent();
        }

        protected override Task OnInitializedAsync()
        {
            // This value is assigned before the base call, so it is already in place when
            // BuildRenderTree passes it as the Org parameter.
            OrgCode = "exampleorg";
            return base.OnInitializedAsync();
        }
    }
}
