/*
 * Renders only a fixed level-three heading reading InvoiceHistoryChart; it takes no parameters and
 * draws no chart.
 */
#pragma warning disable 1591

namespace BraroLio.Portal.Controls.GeneralControls
{
    #line default
    using System = global::System;
    using Microsoft.AspNetCore.Components;
    public partial class InvoiceHistoryChart : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Emits one piece of static markup, so nothing changes between renders.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h3>InvoiceHistoryChart</h3>");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
