/*
 * Lists the current organisation's alerts in a paged grid, with a button that opens a dialog for
 * creating a new alert. The org service arrives as a cascading Task. It is awaited during
 * initialisation, and only then are the alerts fetched; until the fetch finishes, _loading shows a
 * progress bar under the grid. Alerts created in the dialog come back through an event callback
 * and are inserted at the top of the in-memory list rather than refetched. The whole layout is
 * built by hand in BuildRenderTree from nested render fragments.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

[Authorize]
public class CommonAlert : ComponentBase
{
    /// <summary>
    /// True only from just before the alert fetch until it finishes. It stays false when no org
    /// service is available, which makes the empty-state text show.
    /// </summary>
    private bool _loading;

    [Inject]
    protected IDialogService? Dialog { get; set; }

    /// <summary>
    /// Starts empty so the grid and the Count check work before loading. GetDataAsync replaces it,
    /// while HandleAlertCreated inserts into the same instance the grid was given.
    /// </summary>
    private List<AlertDataDto> alerts { get; set; } = new();
    /// <summary>
    /// Overwritten by the reference capture in BuildRenderTree with the grid instance actually
    /// rendered.
    /// </summary>
    private AlsalioDataGrid<AlertDataDto> _alsalioDataGrid = new();

    [Parameter]
    public required CommonUserProfile.UserDisplay DisplayUser { get; set; }

    /// <summary>
    /// Supplied as a Task so the service can be awaited during initialisation. A null Task or a
    /// null result ends initialisation without loading.
    /// </summary>
    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }

    private OrgService? _orgService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;

        if (_orgService is null)
        {
            return;
        }

        // Set before the fetch so that the render Blazor runs while GetDataAsync is awaiting shows
        // the progress bar instead of the empty-state text.
        _loading = true;

        await GetDataAsync();
    }

    private async Task GetDataAsync()
    {
        // Called only after _orgService was checked for null. The list call returns items, and
        // only the first item's Alerts are kept; for example, no items or a null Alerts both give
        // an empty list.
        var fetchedAlerts = await _orgService.Api.Alert.ListAsync();
        alerts = fetchedAlerts.Items.FirstOrDefault()?.Alerts ?? new();
        // Cleared here so that the render after OnInitializedAsync completes shows the grid or the
        // empty text instead of the progress bar.
        _loading = false;
    }

    private void HandleAlertCreated(AlertDataDto newAlert)
    {
        // Index 0 puts the new alert first. No explicit re-render is needed: the callback was
        // created with this component as receiver, so Blazor re-renders it after the handler runs.
        alerts.Insert(0, newAlert);
    }

    private async Task OpenAlertAddDialogAsync()
    {
        // Escape closes the dialog and its header is hidden, so the title passed to ShowAsync is
        // not displayed.
        var options = new DialogOptions { CloseOnEscapeKey = true, Position = DialogPosition.Center, NoHeader = true };

        // Awaits both the dialog reference and its Result, so this method finishes only when the
        // dialog closes. The parameter key must match the name of the dialog's callback parameter.
        await (await Dialog.ShowAsync<CommonAlertAddDialog>("Create New Alert",
            new DialogParameters()
            {
                { "OnAlertCreated", EventCallback.Factory.Create<AlertDataDto>(this, HandleAlertCreated) }
            }, options)).Result;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "MaxWidth", "1200px");
        builder.AddComponentParameter(2, "MaxHeight", "750px");
        builder.AddComponentParameter(3, "MinHeight", "520px");
        builder.AddComponentParameter(4, "Class", "px-6");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudGrid>(6);
            paperBuilder.AddComponentParameter(7, "Spacing", 3);
            paperBuilder.AddComponentParameter(8, "Class", "mt-0");
            paperBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(10);
                gridBuilder.AddComponentParameter(11, "sm", 12);
                gridBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenComponent<MudPaper>(13);
                    itemBuilder.AddComponentParameter(14, "Class", "mt-2");
                    itemBuilder.AddComponentParameter(15, "Elevation", 0);
                    itemBuilder.AddComponentParameter(16, "Outlined", false);
                    itemBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(innerBuilder =>
                    {
                        innerBuilder.AddMarkupContent(18, "<div style=\"max-height:615px;overflow:scroll; overflow-x:hidden\"></div>");

                        innerBuilder.OpenComponent<MudItem>(19);
                        innerBuilder.AddComponentParameter(20, "Class", "ma-4");
                        innerBuilder.AddComponentParameter(21, "Style", "text-align:end");
                        innerBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(buttonItemBuilder =>
                        {
                            buttonItemBuilder.OpenComponent<MudButton>(23);
                            buttonItemBuilder.AddComponentParameter(24, "Variant", Variant.Filled);
                            buttonItemBuilder.AddComponentParameter(25, "Color", Color.Info);
                            // Bound with this component as receiver, so the component re-renders
                            // once the dialog closes.
                            buttonItemBuilder.AddComponentParameter(26, "OnClick",
                                EventCallback.Factory.Create<MouseEventArgs>(this, OpenAlertAddDialogAsync));
                            buttonItemBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(textBuilder =>
                            {
                                textBuilder.AddContent(28, "Create");
                            }));
                            buttonItemBuilder.CloseComponent();
                        }));
                        innerBuilder.CloseComponent();

                        innerBuilder.OpenComponent<MudItem>(29);
                        innerBuilder.AddComponentParameter(30, "Style", "max-height:615px; overflow:scroll; overflow-x:hidden");
                        innerBuilder.AddAttribute(31, "ChildContent", (RenderFragment)(gridItemBuilder =>
                        {
                            gridItemBuilder.OpenComponent<AlsalioDataGrid<AlertDataDto>>(32);
                            gridItemBuilder.AddComponentParameter(33, "RowsPerPage", 5);
                            gridItemBuilder.AddComponentParameter(34, "Selection", false);
                            // The grid receives the alerts list itself, so an alert inserted by
                            // HandleAlertCreated appears on the next render without rebuilding the
                            // list.
                            gridItemBuilder.AddComponentParameter(35, "Items", alerts);
                            gridItemBuilder.AddAttribute(36, "AlsalioDataGridColumnTemplate", (RenderFragment)(columnBuilder =>
                            {
                                columnBuilder.OpenComponent<PropertyColumn<AlertDataDto, DateTime>>(37);
                                // The Created Date column shows CreatedDate passed through
                                // ConvertUtcToAest, so it holds the converted value rather than
                                // the stored one.
                                columnBuilder.AddComponentParameter(38, "Property",
                                    (Expression<Func<AlertDataDto, DateTime>>)(x => DateTimeExtensions.ConvertUtcToAest(x.CreatedDate)));
                                columnBuilder.AddComponentParameter(39, "Title", "Created Date");
                                columnBuilder.CloseComponent();

                                columnBuilder.OpenComponent<PropertyColumn<AlertDataDto, string>>(40);
                                columnBuilder.AddComponentParameter(41, "Property",
                                    (Expression<Func<AlertDataDto, string>>)(x => x.AlertType));
                                columnBuilder.AddComponentParameter(42, "Title", "Alert Type");
                                columnBuilder.CloseComponent();

                                columnBuilder.OpenComponent<PropertyColumn<AlertDataDto, string>>(43);
                                columnBuilder.AddComponentParameter(44, "Property",
                                    (Expression<Func<AlertDataDto, string>>)(x => x.DeliveryMethod));
                                columnBuilder.AddComponentParameter(45, "Title", "Delivery Method");
                                columnBuilder.CloseComponent();

                                columnBuilder.OpenComponent<PropertyColumn<AlertDataDto, string>>(46);
                                columnBuilder.AddComponentParameter(47, "Property",
                                    (Expression<Func<AlertDataDto, string>>)(x => x.PpGroup));
                                columnBuilder.AddComponentParameter(48, "Title", "PP Group");
                                columnBuilder.CloseComponent();

                                // A template column that renders one Alert button per row.
                                columnBuilder.OpenComponent<TemplateColumn<AlertDataDto>>(49);
                                columnBuilder.AddAttribute(50, "CellTemplate", (RenderFragment<CellContext<AlertDataDto>>)(context => cellBuilder =>
                                {
                                    cellBuilder.OpenComponent<MudButton>(51);
                                    cellBuilder.AddComponentParameter(52, "Variant", Variant.Filled);
                                    cellBuilder.AddComponentParameter(53, "Color", Color.Info);
                                    cellBuilder.AddAttribute(54, "ChildContent", (RenderFragment)(textBuilder =>
                                    {
                                        textBuilder.AddContent(55, "Alert");
                                    }));
                                    cellBuilder.CloseComponent();
                                }));
                                columnBuilder.CloseComponent();
                            }));
                            // Runs after the grid is rendered and keeps its instance in
                            // _alsalioDataGrid.
                            gridItemBuilder.AddComponentReferenceCapture(56, value =>
                            {
                                _alsalioDataGrid = (AlsalioDataGrid<AlertDataDto>)value;
                            });
                            gridItemBuilder.CloseComponent();

                            if (_loading)
                            {
                                gridItemBuilder.OpenComponent<MudProgressLinear>(57);
                                gridItemBuilder.AddComponentParameter(58, "Color", Color.Primary);
                                gridItemBuilder.AddComponentParameter(59, "Indeterminate", true);
                                gridItemBuilder.CloseComponent();
                            }

                            // Shown only once loading is over and the list is empty, for example
                            // after a fetch that returned no items or when no org service was
                            // cascaded.
                            if (!_loading && alerts.Count == 0)
                            {
                                gridItemBuilder.OpenComponent<MudText>(60);
                                gridItemBuilder.AddComponentParameter(61, "Align", Align.Center);
                                gridItemBuilder.AddComponentParameter(62, "Class", "mt-5");
                                gridItemBuilder.AddAttribute(63, "ChildContent", (RenderFragment)(textBuilder =>
                                {
                                    textBuilder.AddMarkupContent(64, "No data available");
                                }));
                                gridItemBuilder.CloseComponent();
                            }
                        }));
                        innerBuilder.CloseComponent();
                    }));
                    itemBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
