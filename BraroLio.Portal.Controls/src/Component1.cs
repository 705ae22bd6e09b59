/*
 * Renders a fixed block of markup naming the component library, with no parameters or state.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Controls
{
    public class Component1 : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"my-component\">\n    This component is defined in the <strong>BraroLio.Portal.Controls</strong> library.\n</div>\n");
        }
    }
}
