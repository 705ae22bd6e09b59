/*
 * Renders one grid filter control, picked by FilterType from a text field, a single or multi
 * select, a radio group, a date picker, a multi-select autocomplete or a template supplied by the
 * caller, and places it in MudItem grid cells. BuildRenderTree lays out an optional spacer cell,
 * the filter cell and a trailing cell. BuildFilterControl fills the filter cell and captures a
 * reference to the control it creates. User edits pass from that control through OnValuesChanged
 * or OnDateChanged to the caller's ValuesChanged or DateChanged delegates. ClearFilterItem,
 * SetListValues and GetControlValue reach the control only through the captured references, so
 * they act on it only after it has rendered.
 */
using MudBlazor;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.Pages;

/// <summary>
/// ClearFilterItem, SetListValues and GetControlValue are public, so a caller holding a reference
/// to this component can reset, preset or read the filter from outside.
/// </summary>
[Authorize]
public class AlsalioGridFilter : ComponentBase
{
    /// <summary>
    /// Number of the 12 grid columns that the filter cell spans.
    /// </summary>
    [Parameter] public int Width { get; set; } = 3;

    [Parameter] public string GridStyle { get; set; } = string.Empty;

    [Parameter] public string Label { get; set; }

    [Parameter] public bool BreakLine { get; set; }

    /// <summary>
    /// Width of an empty spacer cell placed before the filter; 0 renders no spacer.
    /// </summary>
    [Parameter] public int SpaceAhead { get; set; }

    /// <summary>
    /// Chooses the branch in every switch below; null renders nothing at all.
    /// </summary>
    [Parameter] public AlsalioGridFilterType? FilterType { get; set; }

    /// <summary>
    /// Receives changes from the Input, Select, MultiSelect, Radio and MultiSelectAutoComplete
    /// controls; DateTime reports through DateChanged instead.
    /// </summary>
    [Parameter] public Func<string, Task> ValuesChanged { get; set; }

    [Parameter] public Func<DateTime?, Task> DateChanged { get; set; }

    /// <summary>
    /// Read only by the DateTime control; when it is null, both MinDate and MaxDate are passed as
    /// null, which leaves the picker unbounded.
    /// </summary>
    [Parameter] public AlsalioGridPageFilterDateParameter DateParameter { get; set; }

    /// <summary>
    /// Options shown by the Select, MultiSelect and Radio controls.
    /// </summary>
    [Parameter] public List<string> DataList { get; set; } = new();

    /// <summary>
    /// Rendered unchanged for the Custom type; when it is null, the filter cell stays empty.
    /// </summary>
    [Parameter] public RenderFragment CustomTemplate { get; set; }

    /// <summary>
    /// Handed to the autocomplete as its SearchFunc.
    /// </summary>
    [Parameter] public Func<string, Task<IEnumerable<string>>> SearchMethod { get; set; }

    private string ControlValue { get; set; } = string.Empty;

    private Task<List<string>> DummySearchMethod(string value)
    {
        return Task.FromResult(new List<string>());
    }

    /// <summary>
    /// Each reference is assigned only when its matching control renders, so all of them except the
    /// one for the current FilterType stay null, and that one is also null before the first render.
    /// </summary>
    private MudTextField<string> _filterInputItemRef;
    private MudSelect<string> _filterSelectItemRef;
    private MudRadioGroup<string> _filterRadioItemRef;
    private MudSelect<string> _filterMultiSelectItemRef;
    private MudDatePicker _filterDateTimeItemRef;
    private AlsalioMultiAutoComplete<string> _alsalioMultiAutoCompleteRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without a type no grid cells are emitted, not even the spacer or trailing cell.
        if (!FilterType.HasValue)
        {
            return;
        }

        // For example, SpaceAhead 2 adds an xs 2 cell that shifts the filter two columns to the
        // right.
        if (SpaceAhead != 0)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", SpaceAhead);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(2);
        builder.AddComponentParameter(3, "xs", Width);
        builder.AddComponentParameter(4, "Style", GridStyle);
        // Casting the method group to RenderFragment makes BuildFilterControl run as the cell's
        // child content, so the control is rendered inside the MudItem.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)BuildFilterControl);
        builder.CloseComponent();

        // The trailing cell takes the rest of the 12-column row, e.g. Width 3 gives xs 9. It is
        // hidden with d-none unless BreakLine is set; when shown, it pushes the next filter onto a
        // new row. Its sequence numbers start at 78 so they never collide with the 6–77 range used
        // inside BuildFilterControl.
        builder.OpenComponent<MudItem>(78);
        builder.AddComponentParameter(79, "xs", 12 - Width);
        builder.AddComponentParameter(80, "Class", BreakLine ? "" : "d-none");
        builder.CloseComponent();
    }

    private void BuildFilterControl(RenderTreeBuilder builder)
    {
        // Each branch uses its own range of sequence numbers, so switching FilterType replaces the
        // whole control rather than diffing one control against another.
        switch (FilterType)
        {
            case AlsalioGridFilterType.Input:
                builder.OpenComponent<MudTextField<string>>(6);
                builder.AddComponentParameter(7, "Margin", Margin.Dense);
                builder.AddComponentParameter(8, "Label", Label);
                builder.AddComponentParameter(9, "Variant", Variant.Outlined);
                builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                builder.AddComponentReferenceCapture(11, value => _filterInputItemRef = (MudTextField<string>)value);
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.Select:
                builder.OpenComponent<MudSelect<string>>(12);
                builder.AddComponentParameter(13, "Margin", Margin.Dense);
                builder.AddComponentParameter(14, "Label", Label);
                builder.AddComponentParameter(15, "Variant", Variant.Outlined);
                builder.AddComponentParameter(16, "AnchorOrigin", Origin.BottomCenter);
                builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                // The first item has an empty string as its value, which gives the user a way to
                // clear the choice; picking it sends an empty string through ValuesChanged.
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<MudSelectItem<string>>(19);
                    content.AddComponentParameter(20, "Value", string.Empty);
                    content.CloseComponent();

                    // Virtualize renders only the options currently in view, which keeps long
                    // DataList values cheap to render.
                    content.OpenComponent<Virtualize<string>>(22);
                    content.AddComponentParameter(23, "Items", DataList);
                    content.AddComponentParameter(24, "ChildContent", (RenderFragment<string>)(item => itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudSelectItem<string>>(25);
                        itemBuilder.AddComponentParameter(26, "Value", item);
                        itemBuilder.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(27, value => _filterSelectItemRef = (MudSelect<string>)value);
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.MultiSelect:
                // With MultiSelection set, ValueChanged still reports a single string, so the full
                // set of chosen values has to be read through SelectedValues in GetControlValue.
                builder.OpenComponent<MudSelect<string>>(28);
                builder.AddComponentParameter(29, "Margin", Margin.Dense);
                builder.AddComponentParameter(30, "MultiSelection", true);
                builder.AddComponentParameter(31, "Label", Label);
                builder.AddComponentParameter(32, "Variant", Variant.Outlined);
                builder.AddComponentParameter(33, "AnchorOrigin", Origin.BottomCenter);
                builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                builder.AddAttribute(35, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<Virtualize<string>>(36);
                    content.AddComponentParameter(37, "Items", DataList);
                    content.AddComponentParameter(38, "ChildContent", (RenderFragment<string>)(item => itemBuilder =>
                    {
                        itemBuilder.OpenComponent<MudSelectItem<string>>(39);
                        itemBuilder.AddComponentParameter(40, "Value", item);
                        itemBuilder.CloseComponent();
                    }));
                    content.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(41, value => _filterMultiSelectItemRef = (MudSelect<string>)value);
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.Radio:
                builder.OpenComponent<MudPaper>(42);
                builder.AddComponentParameter(43, "Elevation", 0);
                builder.AddComponentParameter(44, "Outlined", true);
                builder.AddComponentParameter(45, "Class", "mx-0 mt-1 mb-0 py-1 px-5");
                builder.AddAttribute(46, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudRadioGroup<string>>(47);
                    // The radio group reports a choice through ValuesChanged; its value can also be
                    // read through GetControlValue.
                    paper.AddAttribute(48, "ChildContent", (RenderFragment)(group =>
                    {
                        group.OpenComponent<Virtualize<string>>(49);
                        group.AddComponentParameter(50, "Items", DataList);
                        group.AddComponentParameter(51, "ChildContent", (RenderFragment<string>)(item => itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudRadio<string>>(52);
                            itemBuilder.AddComponentParameter(53, "Value", item);
                            itemBuilder.AddComponentParameter(54, "Size", Size.Small);
                            itemBuilder.AddComponentParameter(55, "Dense", true);
                            itemBuilder.AddAttribute(56, "ChildContent", (RenderFragment)(text => text.AddContent(57, item)));
                            itemBuilder.CloseComponent();
                        }));
                        group.CloseComponent();
                    }));
                    paper.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                    paper.AddComponentReferenceCapture(58, value => _filterRadioItemRef = (MudRadioGroup<string>)value);
                    paper.CloseComponent();
                }));
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.DateTime:
                // This branch reports through OnDateChanged, which passes a nullable DateTime.
                builder.OpenComponent<MudDatePicker>(59);
                builder.AddComponentParameter(60, "Margin", Margin.Dense);
                builder.AddComponentParameter(61, "Label", Label);
                builder.AddComponentParameter(62, "Variant", Variant.Outlined);
                builder.AddComponentParameter(63, "AnchorOrigin", Origin.BottomCenter);
                builder.AddComponentParameter(64, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, OnDateChanged));
                builder.AddComponentParameter(65, "MinDate", DateParameter?.MinDate);
                builder.AddComponentParameter(66, "MaxDate", DateParameter?.MaxDate);
                builder.AddComponentReferenceCapture(67, value => _filterDateTimeItemRef = (MudDatePicker)value);
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.MultiSelectAutoComplete:
                // Selections go through SelectedItemsChanged to OnValuesChanged, and SetListValues
                // can replace them from outside.
                builder.OpenComponent<AlsalioMultiAutoComplete<string>>(68);
                builder.AddComponentParameter(69, "Label", Label);
                builder.AddComponentParameter(70, "SearchFunc", SearchMethod);
                builder.AddComponentParameter(71, "Margin", Margin.Dense);
                builder.AddComponentParameter(72, "Dense", true);
                builder.AddComponentParameter(73, "Variant", Variant.Outlined);
                builder.AddComponentParameter(74, "SelectedItemsChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                builder.AddComponentReferenceCapture(75, value => _alsalioMultiAutoCompleteRef = (AlsalioMultiAutoComplete<string>)value);
                builder.CloseComponent();
                break;

            case AlsalioGridFilterType.Custom:
                if (CustomTemplate != null)
                {
                    builder.AddContent(76, CustomTemplate);
                }
                break;
        }
    }

    private void OnValuesChanged(string value)
    {
        // A null delegate is skipped. The returned Task is not awaited, so this method finishes
        // without waiting for the caller's handler.
        ValuesChanged?.Invoke(value);
    }

    private void OnDateChanged(DateTime? value)
    {
        DateChanged?.Invoke(value);
    }

    /// <summary>
    /// Resets the control with the call that matches its type. If the reference has not been
    /// captured yet, it does nothing. Custom and a null FilterType fall into the default case and
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    public async Task ClearFilterItem()
    {
        switch (FilterType)
        {
            case AlsalioGridFilterType.Input:  if (_filterInputItemRef != null) await _filterInputItemRef.Clear();
                break;                                                                       
            case AlsalioGridFilterType.Select: if (_filterSelectItemRef != null) await _filterSelectItemRef.Clear();
                break;
            case AlsalioGridFilterType.MultiSelect: if (_filterMultiSelectItemRef != null) await _filterMultiSelectItemRef.Clear();
                break;
            case AlsalioGridFilterType.Radio: if (_filterRadioItemRef != null) await _filterRadioItemRef.ResetAsync();
                break;
            case AlsalioGridFilterType.DateTime: _filterDateTimeItemRef?.ClearAsync();
                break;
            // The autocomplete is cleared by giving it an empty selection list.
            case AlsalioGridFilterType.MultiSelectAutoComplete: _alsalioMultiAutoCompleteRef?.SetSelectedItems(new List<string>());
                break;
            default:                           throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Only the multi-select autocomplete accepts a preset list; every other type, Custom and null
    /// included, throws. When the autocomplete has not rendered yet, the values are silently
    /// dropped.
    /// </summary>
    public Task SetListValues(List<string> values)
    {
        switch (FilterType)
        {
            case AlsalioGridFilterType.MultiSelectAutoComplete:
                _alsalioMultiAutoCompleteRef?.SetSelectedItems(values);
                break;

            default: throw new ArgumentOutOfRangeException();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The type of the result depends on FilterType: a string for Input, Select and Radio, the
    /// collection of selected values for MultiSelect, and a nullable DateTime for DateTime. It
    /// returns null before the control has rendered. MultiSelectAutoComplete, Custom and null throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public object GetControlValue()
    {
        switch (FilterType)
        {
            case AlsalioGridFilterType.Input: return _filterInputItemRef?.Value;
            case AlsalioGridFilterType.Select: return _filterSelectItemRef?.Value;
            case AlsalioGridFilterType.MultiSelect: return _filterMultiSelectItemRef?.SelectedValues;
            case AlsalioGridFilterType.Radio: return _filterRadioItemRef?.Value;
            case AlsalioGridFilterType.DateTime: return _filterDateTimeItemRef?.Date;
            default: throw new ArgumentOutOfRangeException();
        }
    }
}
