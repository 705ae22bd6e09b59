/*
 * Renders a tooltip-wrapped icon button that downloads chart data as CSV files through JavaScript.
 * A click runs GraphDownload, which walks the DataResult dictionary and, for each key, turns its
 * entry into a CSV string. GetFileStream wraps the UTF-8 bytes of that string in a stream, which
 * is passed with a generated file name to the page's downloadFileFromStream function. Each key
 * therefore yields its own file, and the downloads run one after another.
 */
#pragma warning disable 1591

namespace BraroLio.Portal.Controls.GeneralControls
{
    #line default
    using global::System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.JSInterop;
    #nullable restore
    #line 1 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
    using MudBlazor;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 2 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
    using BraroLio.Portal.Model.Models.DataServices;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 3 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
    using System.IO;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 4 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
    using System.Text;

    #line default
    #line hidden
    #nullable disable
    public partial class DownloadGraphData : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Describes the markup: a MudTooltip whose child content is a MudIconButton. The tooltip
        /// text, button size and disabled state come from the parameters.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::MudBlazor.MudTooltip>(0);
            __builder.AddComponentParameter(1, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 19 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
                       TooltipText

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(2, "Arrow", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 19 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
                                                              true

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(3, "Placement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 19 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
                                                                               Placement.Bottom

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::MudBlazor.MudIconButton>(5);
                __builder2.AddComponentParameter(6, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 20 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
                               Size

#line default
#line hidden
#nullable disable
                ));
                // Inline SVG path markup used as the button's icon.
                __builder2.AddComponentParameter(7, "Icon", @"<path d=""M0 0h24v24H0z"" fill=""none""/><path d=""M19 9h-4V3H9v6H5l7 7 7-7zM5 18v2h14v-2H5z""/>");
                // While Disabled is true the button ignores clicks, so GraphDownload does not run.
                __builder2.AddComponentParameter(8, "Disabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 22 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
                                     Disabled

#line default
#line hidden
#nullable disable
                ));
                // EventCallback.Factory.Create binds the click to GraphDownload on this component,
                // so Blazor re-renders this component after the handler completes.
                __builder2.AddComponentParameter(9, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 25 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
            GraphDownload

#line default
#line hidden
#nullable disable
                )));
                // A high z-index keeps the button above neighbouring elements that have a lower
                // stacking order.
                __builder2.AddComponentParameter(10, "style", "z-index: 999;");
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
#nullable restore
#line 28 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DownloadGraphData.razor"
       
    
    /// <summary>
    /// Map from a name to chart data: each key becomes part of a file name and each value supplies
    /// one CSV file.
    /// </summary>
    [Parameter]
    public Dictionary<string, DataResult>? DataResult {get;set;}

    [Parameter]
    public string FileName {get;set;} = string.Empty;

    /// <summary>
    /// Placed at the very start of every downloaded file name; it is empty by default, so names
    /// then start with the key.
    /// </summary>
    [Parameter]
    public string FileNamePrefix {get;set;} = string.Empty;

    [Parameter]
    public bool Disabled{get;set;}
    [Parameter]
    public Size Size {get; set;} = Size.Medium;

    [Parameter]
    public string TooltipText{get;set;} = "Download CSV";
    
    /// <summary>
    /// Provided by dependency injection and used to call the browser-side download function.
    /// </summary>
    [Inject]
    private IJSRuntime JS {set;get;}

    /// <summary>
    /// Expects DataResult to be set before the button is clicked, since its Keys are read directly.
    /// For a prefix "Site_" and key "Usage", the file is named Site_Usage_ followed by the current
    /// UTC date as eight digits (year, month, day) and then .csv.
    /// </summary>
    private async Task GraphDownload() 
    {
        foreach (var key in DataResult!.Keys)
        {
            // A key whose value is null still produces a file, holding an empty string.
            string csv = DataResult?[key]?.ExportToCsvString() ?? string.Empty;
            // DotNetStreamReference lets the bytes reach JavaScript as a stream rather than as one
            // serialized argument.
            DotNetStreamReference? stream = new DotNetStreamReference(stream: GetFileStream(csv: csv));
            // Awaited inside the loop, so each file is handed to JavaScript before the next key is
            // processed. The date uses UTC, so near midnight it can differ from the user's local
            // date.
            await JS.InvokeVoidAsync("downloadFileFromStream", $"{FileNamePrefix}{key}_{DateTime.UtcNow:yyyyMMdd}"+ ".csv", stream);
            Console.WriteLine("GraphDownload clicked");

            await Task.CompletedTask;
        }

    }

    /// <summary>
    /// Wraps the UTF-8 bytes of the CSV in an in-memory stream positioned at the start, ready to be
    /// read in full.
    /// </summary>
    private Stream GetFileStream(string csv)
    {
        return new MemoryStream(Encoding.UTF8.GetBytes(csv));
    }

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
