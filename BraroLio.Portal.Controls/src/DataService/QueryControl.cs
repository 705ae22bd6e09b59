/*
 * Renders one data view query as a collapsible panel. The header shows the name and status, and
 * the body shows a one-line summary, any error text and four buttons enabled by the query's own
 * flags. Run, Configure and Delete act on the shared Query and then raise QueryStatusChanged; View
 * only opens a grid dialog and reports nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Service.Implementations;

namespace BraroLio.Portal.Controls.DataService;

/// <summary>
/// One query of a data view as an expansion panel: its source, values and state, with run,
/// configure, view and delete as the query allows them.
/// </summary>
public class QueryControl : ComponentBase
{
    [Inject] private IDialogService DialogService { get; set; } = default!;

    /// <summary>
    /// Set by the parent; every field is read again on each render, so changes made by Run,
    /// Configure or Delete show on the next render.
    /// </summary>
    [Parameter] public DataViewQuery Query { get; set; } = default!;
    /// <summary>
    /// Raised after Run, Configure and Delete so the owner can re-read query states; it carries no
    /// data.
    /// </summary>
    [Parameter] public EventCallback QueryStatusChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(0);
        builder.AddComponentParameter(1, nameof(MudExpansionPanel.Text), Query.Name);
        builder.AddComponentParameter(2, nameof(MudExpansionPanel.TitleContent), (RenderFragment)(title =>
        {
            title.OpenComponent<AlsalioText>(3);
            title.AddComponentParameter(4, "Typo", Typo.body2);
            title.AddComponentParameter(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, $"{Query.Name} ({Query.Status})")));
            title.CloseComponent();
        }));
        builder.AddComponentParameter(7, nameof(MudExpansionPanel.ChildContent), (RenderFragment)(content =>
        {
            content.OpenComponent<AlsalioText>(8);
            content.AddComponentParameter(9, "Typo", Typo.body2);
            // Row count and timing are appended only when Rows is not null: Rows 120 with
            // DurationMs 35 adds ", 120 rows in 35 ms", otherwise the text ends after the date
            // range.
            content.AddComponentParameter(10, "ChildContent", (RenderFragment)(text =>
                text.AddContent(11, $"{Query.DataSource}: {Query.Values} by {Query.Series}, {Query.DateRange.Text}" +
                                    (Query.Rows != null ? $", {Query.Rows} rows in {Query.DurationMs} ms" : string.Empty))));
            content.CloseComponent();
            if (Query.IsError)
            {
                content.OpenComponent<GeneralControls.AlsalioAlert>(12);
                content.AddComponentParameter(13, "Severity", Severity.Error);
                content.AddComponentParameter(14, "Dense", true);
                content.AddComponentParameter(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, Query.ErrorText)));
                content.CloseComponent();
            }
            AddButton(content, 20, "Run", Query.CanRun, RunAsync);
            AddButton(content, 30, "Configure", Query.CanConfig, ConfigureAsync);
            AddButton(content, 40, "View", Query.CanView, ViewAsync);
            AddButton(content, 50, "Delete", Query.CanDelete, DeleteAsync);
        }));
        builder.CloseComponent();
    }

    private void AddButton(RenderTreeBuilder builder, int sequence, string text, bool enabled, Func<Task> onClick)
    {
        // The region scopes the inner sequence numbers 0 to 6, so all four buttons can reuse them
        // without confusing the renderer's diff.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, nameof(MudButton.Variant), Variant.Text);
        builder.AddComponentParameter(2, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(3, nameof(MudButton.Disabled), !enabled);
        // Created with this component as receiver, so once the handler finishes Blazor re-renders
        // the panel with the query's new state.
        builder.AddComponentParameter(4, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(5, nameof(MudButton.ChildContent), (RenderFragment)(content => content.AddContent(6, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task RunAsync()
    {
        await Query.Run();
        await QueryStatusChanged.InvokeAsync();
    }

    private async Task ConfigureAsync()
    {
        var parameters = new DialogParameters { { nameof(DataServiceConfiguratorDialog.Query), Query } };
        var dialog = await DialogService.ShowAsync<DataServiceConfiguratorDialog>("Configure query", parameters,
            new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true, CloseButton = true });
        // Waits until the dialog closes, confirmed or cancelled, before notifying, since the same
        // Query object is handed to the dialog.
        await dialog.Result;
        await QueryStatusChanged.InvokeAsync();
    }

    private async Task ViewAsync()
    {
        // The grid gets the query's current Data; the dialog's result is not awaited.
        var parameters = new DialogParameters { { nameof(DataServiceGridDialog.DataResult), Query.Data } };
        await DialogService.ShowAsync<DataServiceGridDialog>(Query.Name, parameters,
            new DialogOptions { MaxWidth = MaxWidth.Large, FullWidth = true, CloseButton = true });
    }

    private async Task DeleteAsync()
    {
        Query.Delete();
        await QueryStatusChanged.InvokeAsync();
    }
}
