/*
 * The render tree is built by hand. The MudDialog is given visible overflow so that the close
 * button's container can sit outside its content area. The parameters this wrapper receives are
 * passed unchanged to AlsalioDataServiceControl, except ShowToolBar, which is fixed. Clicking the
 * button calls OnClose, which relies on the MudDialogInstance cascaded by MudBlazor when this
 * component is shown as a dialog.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService;

/// <summary>
/// Hosts AlsalioDataServiceControl inside a MudDialog, with the toolbar always shown and a close
/// button placed above the dialog's top edge.
/// </summary>
public class AlsalioDataServiceDialogWrapper : ComponentBase
{
    /// <summary>
    /// SVG path markup passed as the button's Icon; MudBlazor renders an Icon string as the inner
    /// content of an svg element.
    /// </summary>
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";

    /// <summary>
    /// Stays null when the component is rendered outside a MudBlazor dialog, so OnClose would then
    /// throw a NullReferenceException.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    [Parameter] public string AccountNumber { get; set; } = string.Empty;
    [Parameter] public string AccountPath { get; set; } = string.Empty;
    /// <summary>
    /// Each instance defaults to a fresh GUID in "N" format: 32 hex digits with no hyphens.
    /// </summary>
    [Parameter] public string ChartId { get; set; } = Guid.NewGuid().ToString("N");
    [Parameter, EditorRequired] public string OrgCode { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string ProviderName { get; set; } = string.Empty;
    [Parameter] public ChartRenderOption RenderOption { get; set; } = ChartRenderOption.FullScreen;
    [Parameter] public bool IsAdmin { get; set; } = false;
    [Parameter] public bool IsOrgAdmin { get; set; } = false;

    [Parameter] public DataViewConfiguration Config { get; set; } = new();

    [Parameter] public string Height { get; set; } = "400px";

    [Parameter] public int MinimumInterval { get; set; } = 5;
    
    [Parameter] public int MinimumIntervalPeriod { get; set; } = 1;

    [Parameter] public bool EnableCompare { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // Without visible overflow, the close button positioned above the content would be
        // clipped.
        builder.AddComponentParameter(1, "Style", "overflow: visible");
        builder.AddComponentParameter(2, "ContentStyle", "padding: 0");
        // Sequence numbers must be literal constants so Blazor's diff can match frames across
        // renders.
        builder.AddAttribute(3, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "div");
            // A negative top lifts the button 48px above the content box, aligned to its right
            // edge.
            content.AddAttribute(5, "style", "position: absolute; top: -48px; right: 0");
            content.OpenComponent<MudIconButton>(6);
            content.AddComponentParameter(7, "Icon", CloseIcon);
            content.AddComponentParameter(8, "Style", "color:white");
            // Passing this as the receiver makes Blazor re-render this component after the handler
            // runs.
            content.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                Console.WriteLine("on CLick");
                OnClose();
            }));
            content.CloseComponent();
            content.CloseElement();

            content.OpenComponent<AlsalioDataServiceControl>(11);
            content.AddComponentParameter(12, "AccountPath", AccountPath);
            content.AddComponentParameter(13, "IsAdmin", IsAdmin);
            content.AddComponentParameter(14, "IsOrgAdmin", IsOrgAdmin);
            content.AddComponentParameter(15, "Config", Config);
            content.AddComponentParameter(16, "Height", Height);
            content.AddComponentParameter(17, "OrgCode", OrgCode);
            // Forced to true, so callers cannot hide the toolbar through this wrapper.
            content.AddComponentParameter(18, "ShowToolBar", true);
            content.AddComponentParameter(19, "MinimumIntervalPeriod", MinimumIntervalPeriod);
            content.AddComponentParameter(20, "MinimumInterval", MinimumInterval);
            content.AddComponentParameter(21, "EnableCompare", EnableCompare);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void OnClose()
    {
        MudDialog.Close();
        StateHasChanged();
    }
}
