/*
 * Builds a dialog by hand with the render-tree builder: a flat outer paper wraps a raised inner
 * paper that holds a chart toolbar followed by a data-service chart. The wrapper keeps no state of
 * its own and only forwards its parameters, giving the same ChartId to both the toolbar and the
 * chart so the two share one identifier.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Controls.DataService;

public class DataServiceDialogWrapper : ComponentBase
{
    [Parameter]
    public string AccountNumber { get; set; } = string.Empty;
    /// <summary>
    /// Each instance draws a fresh GUID in the 32-digit, hyphen-free "N" format unless the caller
    /// passes its own ChartId.
    /// </summary>
    [Parameter]
    public string ChartId { get; set; } = Guid.NewGuid().ToString("N");
    [Parameter, EditorRequired]
    public string OrgCode { get; set; } = string.Empty;
    [Parameter, EditorRequired]
    public string ProviderName { get; set; } = string.Empty;

    [Parameter]
    public ChartRenderOption RenderOption { get; set; } = ChartRenderOption.FullScreen;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can pair each frame with the same frame
    /// on the next render; they must stay unique and stable when lines are edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudPaper>(2);
            content.AddComponentParameter(3, "Style", "margin:0 0 16px 0");
            content.AddComponentParameter(4, "Elevation", 0);
            content.AddAttribute(5, "ChildContent", (RenderFragment)(outerPaper =>
            {
                outerPaper.OpenComponent<MudPaper>(6);
                outerPaper.AddComponentParameter(7, "Elevation", 25);
                outerPaper.AddAttribute(8, "ChildContent", (RenderFragment)(innerPaper =>
                {
                    innerPaper.OpenComponent<AlsalioChartToolbar>(9);
                    innerPaper.AddComponentParameter(10, "ChartId", ChartId);
                    innerPaper.CloseComponent();

                    // The chart receives every parameter the wrapper declares.
                    innerPaper.OpenComponent<DataServiceChartComponent>(12);
                    innerPaper.AddComponentParameter(13, "AccountNumber", AccountNumber);
                    innerPaper.AddComponentParameter(14, "OrgCode", OrgCode);
                    innerPaper.AddComponentParameter(15, "ProviderName", ProviderName);
                    innerPaper.AddComponentParameter(16, "RenderOption", RenderOption);
                    innerPaper.AddComponentParameter(17, "ChartId", ChartId);
                    innerPaper.CloseComponent();
                }));
                outerPaper.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
