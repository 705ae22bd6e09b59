/*
 * Lays out a detail pane that either shows a single detail template or a set of tabs, with an
 * optional header and a loading flag. Tab interactions are forwarded to the parent through
 * OnTabChangeCallback.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls;

namespace BraroLio.Portal.Client.Components.UI;

public partial class AlsalioRightPanelDetailView : AlsalioControlComponentBase
{
    [Parameter]
    public bool Loading { get; set; }
    [Parameter]
    public bool EnableHeader { get; set; }
    [Parameter]
    public required RenderFragment DetailTemplate { get; set; }
    [Parameter]
    public required RenderFragment HeaderTemplate { get; set; }
    [Parameter]
    public List<TabView> TabList { get; set; } = [];
    [Parameter]
    public required DetailViewType Type { get; set; }

    [Parameter]
    public EventCallback OnTabChangeCallback { get; set; }

    /// <summary>
    /// Pairs a tab label with the fragment to render for it; DisableTab marks a tab that cannot be
    /// selected.
    /// </summary>
    public class TabView
    {
        public string Label { get; set; } = string.Empty;
        public RenderFragment Component { get; set; }
        public bool DisableTab { get; set; }
    }

    public enum DetailViewType
    {
        TabView,
        SingleView
    }

    /// <summary>
    /// The event arguments are dropped, so the parent callback learns only that a tab interaction
    /// happened, not which tab.
    /// </summary>
    private async Task HandlePreviewInteraction(TabInteractionEventArgs args)
    {
        await OnTabChangeCallback.InvokeAsync();
    }
}
