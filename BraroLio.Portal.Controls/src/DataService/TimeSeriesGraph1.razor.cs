/*
 * Renders no output and takes no parameters: its render tree is empty, so placing it on a page
 * adds nothing visible.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Common;
using BraroLio.Portal.Controls.Base;
using Plotly.Blazor.Traces.ScatterLib;
using BraroLio.Portal.Client.Extensions;

namespace BraroLio.Portal.Controls.DataService
{
    public class TimeSeriesGraph1 : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
        }

    }
}
