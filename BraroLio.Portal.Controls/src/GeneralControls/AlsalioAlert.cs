/*
 * Passes its four parameters straight to a MudAlert and renders nothing else, so the portal's
 * alerts share one wrapper; Severity defaults to Normal, Dense and NoIcon to false.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// Portal alert: a MudAlert with the severity, density and icon setting the caller gives.
/// </summary>
public class AlsalioAlert : ComponentBase
{
    [Parameter]
    public Severity Severity { get; set; } = Severity.Normal;

    [Parameter]
    public bool Dense { get; set; }

    [Parameter]
    public bool NoIcon { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, nameof(MudAlert.Severity), Severity);
        builder.AddComponentParameter(2, nameof(MudAlert.Dense), Dense);
        builder.AddComponentParameter(3, nameof(MudAlert.NoIcon), NoIcon);
        // ChildContent is forwarded as given, null included.
        builder.AddComponentParameter(4, nameof(MudAlert.ChildContent), ChildContent);
        builder.CloseComponent();
    }
}
