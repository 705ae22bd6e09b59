/*
 * Renders a row of filter controls, one per item, and keeps a map from each labelled item's label
 * to its current value. When a control's value changes, the value is trimmed and handed to that
 * item's own callback. It is then stored under the item's label, and the whole map is passed to
 * FilterValuesChanged. Rendering captures each control into item.Ref, and OnParametersSet,
 * ClearAll, SetListValues and SetFieldValue all reach the controls through it. The map also
 * decides whether the actions area and the Clear button are shown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls;

public class AlsalioFilterGroup : ComponentBase
{
    [Parameter] public List<AlsalioFilterItem>? FilterItems { get; set; }
    [Parameter] public RenderFragment? AlsalioGridFilterGroupActionsTemplate { get; set; }
    [Parameter] public string ClearGridStyle { get; set; } = string.Empty;
    [Parameter] public string GridStyle { get; set; } = string.Empty;

    [Parameter]
    public Func<Dictionary<string, string>, Task>? FilterValuesChanged { get; set; }

    /// <summary>
    /// Keyed by item label, so items sharing a label share one entry and the last write wins. Empty
    /// values are stored as null rather than as empty strings.
    /// </summary>
    private Dictionary<string, string>? _filterValues = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Elevation", 0);
        builder.AddAttribute(2, "Width", "100%");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudGrid>(4);
            paper.AddAttribute(5, "Style", GridStyle);
            paper.AddAttribute(6, "ChildContent", (RenderFragment)(grid =>
            {
                if (FilterItems is not null)
                {
                    grid.OpenComponent<Virtualize<AlsalioFilterItem>>(7);
                    grid.AddAttribute(8, "Items", FilterItems);
                    grid.AddAttribute(9, "ChildContent", (RenderFragment<AlsalioFilterItem>)(item => filter =>
                    {
                        filter.OpenComponent<AlsalioFilter>(10);
                        filter.AddAttribute(11, "BreakLine", item.BreakLine);
                        filter.AddAttribute(12, "SpaceAhead", item.SpaceAhead);
                        filter.AddAttribute(13, "Width", item.Width);
                        filter.AddAttribute(14, "FilterType", (AlsalioFilterType?)item.FilterType);
                        filter.AddAttribute(15, "Label", item.Label);
                        filter.AddAttribute(16, "CustomTemplate", item.CustomTemplate);
                        filter.AddAttribute(17, "ValuesChanged", new Func<string, Task>(value => OnAlsalioGridFilterValuesChanged(item, value)));
                        filter.AddAttribute(18, "DataList", item.DataList);
                        filter.AddAttribute(19, "DataWithKeyList", item.DataWithKeyList);
                        filter.AddAttribute(20, "GridStyle", item.GridStyle);
                        filter.AddAttribute(21, "SearchMethod", item.SearchMethod);
                        // Assigns item.Ref once the control exists, so on the first parameter pass
                        // Ref is still null and every labelled item is recorded as null.
                        filter.AddComponentReferenceCapture(22, reference => item.Ref = (AlsalioFilter)reference);
                        filter.CloseComponent();
                    }));
                    grid.CloseComponent();
                }
            }));
            paper.CloseComponent();

            // Count is above zero as soon as any labelled item has been through OnParametersSet,
            // even with all values null. The Clear button below additionally needs at least one
            // non-blank value.
            if (AlsalioGridFilterGroupActionsTemplate is not null && _filterValues!.Count > 0)
            {
                paper.OpenElement(23, "div");
                paper.AddAttribute(24, "style", "display: flex");
                paper.AddContent(25, AlsalioGridFilterGroupActionsTemplate);
                if (_filterValues.Any(kvp => !string.IsNullOrWhiteSpace(kvp.Value)))
                {
                    paper.OpenElement(26, "div");
                    paper.AddAttribute(27, "style", ClearGridStyle);
                    paper.OpenComponent<MudButton>(28);
                    paper.AddAttribute(29, "Class", "mt-1");
                    // After ClearAll runs, the event callback re-renders this component, and the
                    // all-null map then hides the Clear button again.
                    paper.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAll));
                    paper.AddAttribute(31, "ChildContent", (RenderFragment)(button => button.AddContent(32, "Clear Fields")));
                    paper.CloseComponent();
                    paper.CloseElement();
                }

                paper.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override void OnParametersSet()
    {
        if (FilterItems is not null)
        {
            foreach (var item in FilterItems.Where(item => !string.IsNullOrWhiteSpace(item.Label)))
            {
                try
                {
                    // Reads the control value twice and stores null for an empty result. For
                    // example, a control holding "" yields null, and "abc" is stored as "abc".
                    _filterValues[item.Label!] = string.IsNullOrEmpty(item.Ref?.GetControlValue()?.ToString())
                        ? null
                        : item.Ref?.GetControlValue()?.ToString();
                }
                catch (Exception)
                {
                    // A failure while reading a control's value records null instead of letting
                    // the parameter update throw.
                    _filterValues[item.Label!] = null;
                }
            }
        }

        base.OnParametersSet();
    }

    private async Task OnAlsalioGridFilterValuesChanged(AlsalioFilterItem item, string value)
    {
        // Only non-empty values are trimmed, so null and "" pass through unchanged while " x "
        // becomes "x".
        if (!string.IsNullOrEmpty(value))
        {
            value = value.Trim();
        }

        await OnValueChange(item, value);
    }

    /// <summary>
    /// Clears the map and each control but does not call FilterValuesChanged or the items'
    /// callbacks.
    /// </summary>
    private void ClearAll()
    {
        if (FilterItems is null)
        {
            return;
        }

        foreach (var item in FilterItems)
        {
            // Unlabelled filters have no entry in the value map, so only their controls are cleared.
            if (!string.IsNullOrWhiteSpace(item.Label))
            {
                _filterValues![item.Label!] = null;
            }

            item.Ref?.ClearFilterItem();
        }
    }

    public void SetListValues(string fieldName, List<string> values)
    {
        if (FilterItems is null)
        {
            return;
        }

        // Label match is exact and case-sensitive, and every matching item is updated.
        foreach (var item in FilterItems.Where(item => item.Label == fieldName))
        {
            item.Ref?.SetListValues(values);
        }
    }

    /// <summary>
    /// Being async void, callers cannot await it. For each match, listeners are notified first,
    /// then after a 200 ms wait the value is written into the control.
    /// </summary>
    public async void SetFieldValue(string fieldName, string value)
    {
        if (FilterItems is null)
        {
            return;
        }

        foreach (var item in FilterItems.Where(item => item.Label == fieldName))
        {
            await OnValueChange(item, value);
            await Task.Delay(200);
            item.Ref?.SetFilterValue(value);
        }
    }

    private async Task OnValueChange(AlsalioFilterItem item, string value)
    {
        // Order matters: the item's own callback runs before the map changes. The group callback
        // then receives the same map instance each time, so unlabelled items still trigger it but
        // add no entry.
        await item.ValuesChanged.Invoke(value);
        if (!string.IsNullOrWhiteSpace(item.Label))
        {
            _filterValues![item.Label!] = value;
        }

        if (FilterValuesChanged is not null)
        {
            await FilterValuesChanged.Invoke(_filterValues);
        }
    }
}
