/*
 * Shows one coloured chip per entry of SelectedLabelList and, when editing is allowed, a menu for
 * adding a label. OnParametersSetAsync recomputes _canEdit from the cascaded OrgService each time
 * parameters arrive; close icons on the chips and the add menu exist only while it is true.
 * Opening the menu runs LoadOptions, which fetches labels and drops those already attached, and
 * choosing one calls Attach. The component never changes SelectedLabelList itself, so the chips
 * change only when the parent passes a new list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.Pages;

/// <summary>
/// The labels of an account or site as coloured chips. A user who may write the entity
/// (<see cref="EntityResource"/>) can remove a chip (<see cref="OnCloseLabel"/>) and attach one of
/// the organisation's labels from the menu (<see cref="FetchData"/>, <see cref="OnLabelSelectionChange"/>).
/// </summary>
[Authorize]
public class AlsalioLabel : ComponentBase
{
    /// <summary>
    /// Page size requested from FetchData each time the menu opens, always with an empty search
    /// text. The menu can show fewer options than this once attached labels are filtered out.
    /// </summary>
    private const int MenuPageSize = 50;

    /// <summary>The label resource itself (/org/label).</summary>
    [Parameter] public string Resource { get; set; } = string.Empty;
    /// <summary>The resource of the labelled entity (/org/account, /org/site).</summary>
    [Parameter] public string EntityResource { get; set; } = string.Empty;
    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public List<LabelItemDto>? SelectedLabelList { get; set; }
    /// <summary>Labels to offer, by search text and page size.</summary>
    [Parameter] public Func<string, int, Task<List<AlsalioMultiSelectItem<LabelItemDto>>>>? FetchData { get; set; }
    /// <summary>Called with the label's name when its chip is closed.</summary>
    [Parameter] public EventCallback<string> OnCloseLabel { get; set; }
    /// <summary>Called with a label and true to attach it; answers whether that succeeded.</summary>
    [Parameter] public Func<LabelItemDto, bool, Task<bool>>? OnLabelSelectionChange { get; set; }

    [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }

    /// <summary>
    /// Stays false when there is no cascaded OrgService or EntityResource is empty, and until the
    /// permission check first completes.
    /// </summary>
    private bool _canEdit;
    /// <summary>
    /// Filled only by LoadOptions, so it keeps the previous opening's list until a new fetch
    /// finishes.
    /// </summary>
    private List<LabelItemDto> _options = [];

    protected override async Task OnParametersSetAsync()
    {
        // Awaiting the cascaded task can yield, and Blazor renders once before it completes. On
        // first use that render has _canEdit false, so chips show without close icons until the
        // check finishes.
        var orgService = OrgServiceProvider == null ? null : await OrgServiceProvider;
        // AllowedAccess is asked only when both a service and an entity resource exist, and the
        // check runs again on every parameter set.
        _canEdit = orgService != null && !string.IsNullOrEmpty(EntityResource)
                   && await orgService.AllowedAccess(EntityResource, Permission.Write);
    }

    private async Task LoadOptions()
    {
        if (FetchData == null) return;
        // Attached labels are matched by exact name. For example, fetched A, B and C with B
        // attached leave options A and C. Options whose Item is null are dropped as well.
        var selected = SelectedLabelList?.Select(l => l.LabelName).ToHashSet() ?? [];
        _options = (await FetchData(string.Empty, MenuPageSize))
            .Where(i => i.Item != null && !selected.Contains(i.Item.LabelName))
            .Select(i => i.Item!)
            .ToList();
    }

    /// <summary>
    /// The success flag returned by OnLabelSelectionChange is not used, and nothing here updates
    /// the chips; that is left to the parent.
    /// </summary>
    private async Task Attach(LabelItemDto label)
    {
        if (OnLabelSelectionChange != null)
            await OnLabelSelectionChange(label, true);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Row", true);
        builder.AddComponentParameter(2, "Wrap", Wrap.Wrap);
        builder.AddComponentParameter(3, "Spacing", 1);
        builder.AddComponentParameter(4, "Class", "alsalio-label");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(stack =>
        {
            foreach (var label in SelectedLabelList ?? [])
            {
                stack.OpenComponent<MudChip<string>>(6);
                // Chips are keyed by label name, so names must be unique within the list, as
                // Blazor rejects duplicate keys among siblings.
                stack.SetKey(label.LabelName);
                stack.AddComponentParameter(7, "Size", Size.Small);
                stack.AddComponentParameter(8, "Text", label.LabelName);
                stack.AddComponentParameter(9, "Style", $"color: {LabelHelper.GetContrastingTextColor(label.LabelColor)}; background-color: {label.LabelColor}");
                // Only editable chips get an OnClose handler, which is what makes MudChip show its
                // close icon.
                if (_canEdit)
                    stack.AddComponentParameter(10, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => OnCloseLabel.InvokeAsync(label.LabelName)));
                stack.CloseComponent();
            }

            // The menu needs both delegates as well as write access; if either delegate is
            // missing, labels cannot be added here.
            if (_canEdit && FetchData != null && OnLabelSelectionChange != null)
            {
                stack.OpenComponent<MudMenu>(11);
                stack.AddComponentParameter(12, "Icon", Icons.Material.Filled.NewLabel);
                stack.AddComponentParameter(13, "Size", Size.Small);
                stack.AddComponentParameter(14, "Dense", true);
                stack.AddComponentParameter(15, "title", "Add label");
                // Options are fetched on opening only; closing does nothing. The re-render after
                // LoadOptions shows the new list.
                stack.AddComponentParameter(16, "OpenChanged", EventCallback.Factory.Create<bool>(this, open => open ? LoadOptions() : Task.CompletedTask));
                stack.AddComponentParameter(17, "ChildContent", (RenderFragment)(menu =>
                {
                    foreach (var option in _options)
                    {
                        menu.OpenComponent<MudMenuItem>(18);
                        menu.SetKey(option.LabelName);
                        // Each loop iteration has its own option variable, so each menu item
                        // attaches the label it displays.
                        menu.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Attach(option)));
                        menu.AddComponentParameter(20, "ChildContent", (RenderFragment)(item => item.AddContent(21, option.LabelName)));
                        menu.CloseComponent();
                    }
                }));
                stack.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }
}
