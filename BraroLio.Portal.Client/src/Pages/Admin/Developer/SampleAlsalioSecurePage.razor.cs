/*
 * Renders an authorized page in the menu layout that wraps a fixed heading inside
 * AlsalioSecurePage, passing an empty org, an empty resource and Permission.None, where the org
 * sample page supplies real values for each.
 */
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
    [Route("/Orgs/Developer/SampleAlsalioSecurePage")]
    [Layout(typeof(MenuLayout))]
    public class SampleAlsalioSecurePage : MenuPageComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers 0 to 5 are fixed literals so that Blazor's diffing can match
            // each frame across renders, and they must stay unique within this builder.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", string.Empty);
            builder.AddComponentParameter(2, "Resource", string.Empty);
            builder.AddComponentParameter(3, "Permission", Permission.None);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddMarkupContent(5, "<h3>1.Sample Alsalio Secure Page</h3>");
            }));
            builder.CloseComponent();
        }
    }
}
