/*
 * Renders one filter input as a MudBlazor grid cell, choosing the control from FilterType, and
 * passes the user's changes on to the parent's callbacks. The render tree has up to three cells:
 * an optional leading spacer, the control cell of Width columns, and a trailing cell that fills
 * the rest of the 12-column row and is hidden unless BreakLine is set. Each control captures a
 * reference into its own field. ClearFilterItem, SetListValues, SetFilterValue and GetControlValue
 * then act on that control, so they only have an effect after a render with a matching FilterType.
 * The extension class at the end emits MudSelectItem and Virtualize components using sequence
 * numbers supplied by the caller.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Controls.GeneralControls;

public class AlsalioFilter : ComponentBase
{

    /// <summary>
    /// The render tree is built by hand with constant sequence numbers at each call site, so
    /// Blazor's diff can match frames between renders; any new branch needs numbers not already
    /// used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {

        // A null FilterType renders nothing, so every captured reference stays null.
        if (!FilterType.HasValue)
            return;


        // The spacer cell takes SpaceAhead columns; zero skips it entirely rather than rendering
        // an empty cell.
        if (SpaceAhead != 0)
        {

            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", SpaceAhead);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(2);
        builder.AddComponentParameter(3, "xs", Width);
        builder.AddComponentParameter(4, "Style", GridStyle);
        // This fragment is invoked when MudItem renders its content, so it reads the component's
        // parameters as they are at that render.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) =>
        {
            switch (FilterType)
            {
                case AlsalioFilterType.TextOneLine:
                    __builder2.OpenComponent<MudTextField<string>>(6);
                    __builder2.AddComponentParameter(7, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(8, "Label", Label);
                    __builder2.AddComponentParameter(9, "Variant", Variant.Outlined);
                    // No Value parameter is passed, so the text field keeps its own value and this
                    // component only observes edits through ValueChanged.
                    __builder2.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                    // The capture runs after the child is rendered, which makes
                    // _filterInputItemRef usable by ClearFilterItem, SetFilterValue and
                    // GetControlValue.
                    __builder2.AddComponentReferenceCapture(11, (__value) => { _filterInputItemRef = (MudTextField<string>)__value; });
                    __builder2.CloseComponent();
                    break;

                // Identical to the one-line text case except for the password input type; both
                // cases share _filterInputItemRef.
                case AlsalioFilterType.PassWord:
                    __builder2.OpenComponent<MudTextField<string>>(12);
                    __builder2.AddComponentParameter(13, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(14, "Label", Label);
                    __builder2.AddComponentParameter(15, "Variant", Variant.Outlined);
                    __builder2.AddComponentParameter(16, "InputType", InputType.Password);
                    __builder2.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                    __builder2.AddComponentReferenceCapture(18, (__value) => { _filterInputItemRef = (MudTextField<string>)__value; });
                    __builder2.CloseComponent();
                    break;

                case AlsalioFilterType.SingleSelect:
                    // When a keyed list is supplied it takes precedence and DataList is ignored
                    // for this select.
                    if (DataWithKeyList != null)
                    {
                        __builder2.OpenComponent<MudSelect<string>>(19);
                        __builder2.AddComponentParameter(20, "Margin", Margin.Dense);
                        __builder2.AddComponentParameter(21, "Label", Label);
                        __builder2.AddComponentParameter(22, "Variant", Variant.Outlined);
                        __builder2.AddComponentParameter(23, "AnchorOrigin", Origin.BottomCenter);
                        __builder2.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                        __builder2.AddAttribute(25, "ChildContent", (RenderFragment)((__builder3) =>
                        {
                            // The leading item has the value string.Empty, which gives the user a
                            // way to pick no value.
                            __builder3.CreateMudSelectItem(26, 27, string.Empty);
                            __builder3.AddMarkupContent(28, "\r\n                    ");
                            // Each pair becomes an item whose value is the Key and whose text is
                            // the Value; for example, the pair ("7", "Open") shows "Open" and
                            // sends "7" to ValueChanged.
                            __builder3.CreateVirtualize(29, 30, DataWithKeyList, 31, ((item) => (RenderFragment)((__builder4) =>
                            {
                                __builder4.CreateMudSelectItem(32, 33, item.Key, 34, ((__builder5) =>
                                {
                                    __builder5.AddContent(35, item.Value);
                                }));
                            })));
                        }));
                        __builder2.AddComponentReferenceCapture(36, (__value) => { _filterSelectItemRef = (MudSelect<string>)__value; });
                        __builder2.CloseComponent();
                    }
                    else
                    {
                        __builder2.OpenComponent<MudSelect<string>>(37);
                        __builder2.AddComponentParameter(38, "Margin", Margin.Dense);
                        __builder2.AddComponentParameter(39, "Label", Label);
                        __builder2.AddComponentParameter(40, "Variant", Variant.Outlined);
                        __builder2.AddComponentParameter(41, "AnchorOrigin", Origin.BottomCenter);
                        __builder2.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                        __builder2.AddAttribute(43, "ChildContent", (RenderFragment)((__builder3) =>
                        {
                            __builder3.CreateMudSelectItem(44, 45, string.Empty);
                            __builder3.AddMarkupContent(46, "\r\n                    ");
                            // Without keys, each string in DataList serves as both the item value
                            // and its displayed text.
                            __builder3.CreateVirtualize(47, 48, DataList, 49, ((item) => (RenderFragment)((__builder4) =>
                            {
                                __builder4.CreateMudSelectItem(50, 51, item);
                            })));
                        }));
                        __builder2.AddComponentReferenceCapture(52, (__value) => { _filterSelectItemRef = (MudSelect<string>)__value; });
                        __builder2.CloseComponent();
                    }

                    break;

                // The multi-select has no empty leading item; its chosen values are read back
                // through SelectedValues in GetControlValue.
                case AlsalioFilterType.MultiSelect:
                    __builder2.OpenComponent<MudSelect<string>>(53);
                    __builder2.AddComponentParameter(54, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(55, "MultiSelection", true);
                    __builder2.AddComponentParameter(56, "Label", Label);
                    __builder2.AddComponentParameter(57, "Variant", Variant.Outlined);
                    __builder2.AddComponentParameter(58, "AnchorOrigin", Origin.BottomCenter);
                    __builder2.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                    __builder2.AddAttribute(60, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.CreateVirtualize(61, 62, DataList, 63, ((item) => (RenderFragment)((__builder4) =>
                        {
                            __builder4.CreateMudSelectItem(64, 65, item);
                        })));
                    }));
                    __builder2.AddComponentReferenceCapture(66, (__value) => { _filterMultiSelectItemRef = (MudSelect<string>)__value; });
                    __builder2.CloseComponent();
                    break;

                // The radio group gets no change callback, so its selection reaches the parent
                // only through GetControlValue.
                case AlsalioFilterType.Radio:
                    __builder2.OpenComponent<MudPaper>(67);
                    __builder2.AddComponentParameter(68, "Elevation", 0);
                    __builder2.AddComponentParameter(69, "Outlined", true);
                    __builder2.AddComponentParameter(70, "Class", "mx-0 mt-1 mb-0 py-1 px-5");
                    __builder2.AddAttribute(71, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<MudRadioGroup<string>>(72);
                        __builder3.AddAttribute(73, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.CreateVirtualize(74, 75, DataList, 76, ((item) => (RenderFragment)((__builder5) =>
                            {
                                __builder5.OpenComponent<MudRadio<string>>(77);
                                __builder5.AddComponentParameter(78, "Value", item);
                                __builder5.AddComponentParameter(79, "Size", Size.Small);
                                __builder5.AddComponentParameter(80, "Dense", true);
                                __builder5.AddAttribute(81, "ChildContent", (RenderFragment)((__builder6) =>
                                {
                                    __builder6.AddContent(82, item);
                                }));
                                __builder5.CloseComponent();
                            })));
                        }));
                        // The reference is captured on the radio group inside the paper, not on
                        // the paper itself.
                        __builder3.AddComponentReferenceCapture(83, (__value) => { _filterRadioItemRef = (MudRadioGroup<string>)__value; });
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                    break;

                case AlsalioFilterType.Date:
                    __builder2.OpenComponent<MudDatePicker>(84);
                    __builder2.AddComponentParameter(85, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(86, "Label", Label);
                    __builder2.AddComponentParameter(87, "Variant", Variant.Outlined);
                    __builder2.AddComponentParameter(88, "AnchorOrigin", Origin.BottomCenter);
                    // Date selections go to DateChanged rather than ValuesChanged, since the value
                    // is a nullable DateTime.
                    __builder2.AddComponentParameter(89, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, OnDateChanged));
                    // When DateParameter is null, null is passed for both MinDate and MaxDate.
                    __builder2.AddComponentParameter(90, "MinDate", DateParameter?.MinDate);
                    __builder2.AddComponentParameter(91, "MaxDate", DateParameter?.MaxDate);
                    __builder2.AddComponentReferenceCapture(92, (__value) => { _filterDateTimeItemRef = (MudDatePicker)__value; });
                    __builder2.CloseComponent();
                    break;

                case AlsalioFilterType.DateRange:
                    __builder2.OpenComponent<MudDateRangePicker>(93);
                    __builder2.AddComponentParameter(94, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(95, "Label", Label);
                    __builder2.AddComponentParameter(96, "Variant", Variant.Outlined);
                    __builder2.AddComponentParameter(97, "AnchorOrigin", Origin.BottomCenter);
                    // The DateRange property passed here is the range last stored by
                    // OnDateRangeChanged, so it is shown again on re-render.
                    __builder2.AddComponentParameter(98, "DateRange", DateRange);
                    __builder2.AddComponentParameter(99, "DateRangeChanged", EventCallback.Factory.Create<DateRange>(this, OnDateRangeChanged));
                    __builder2.AddComponentParameter(100, "MinDate", DateParameter?.MinDate);
                    __builder2.AddComponentParameter(101, "MaxDate", DateParameter?.MaxDate);
                    __builder2.AddComponentReferenceCapture(102, (__value) => { _filterDateRangeItemRef = (MudDateRangePicker)__value; });
                    __builder2.CloseComponent();
                    break;

                case AlsalioFilterType.MultiAutoComplete:
                    __builder2.OpenComponent<AlsalioMultiAutoComplete<string>>(103);
                    __builder2.AddComponentParameter(104, "Label", Label);
                    __builder2.AddComponentParameter(105, "SearchFunc", SearchMethod);
                    __builder2.AddComponentParameter(106, "Margin", Margin.Dense);
                    __builder2.AddComponentParameter(107, "Dense", true);
                    __builder2.AddComponentParameter(108, "Variant", Variant.Outlined);
                    __builder2.AddComponentParameter(109, "SelectedItemsChanged", EventCallback.Factory.Create<string>(this, OnValuesChanged));
                    __builder2.AddComponentReferenceCapture(110, (__value) => { _alsalioMultiAutoCompleteRef = (AlsalioMultiAutoComplete<string>)__value; });
                    __builder2.CloseComponent();

                    break;
                case AlsalioFilterType.Custom:
                    // Custom content is inserted unchanged and no reference is captured, so
                    // ClearFilterItem and GetControlValue throw for this type.
                    if (CustomTemplate != null)
                        __builder2.AddContent(111, CustomTemplate);
                    break;
            }
        }));

        builder.CloseComponent();

        builder.AddMarkupContent(112, "\r\n");
        builder.OpenComponent<MudItem>(113);
        // The trailing cell fills the row; for example, Width 3 gives 12 - 3 = 9 columns. When
        // BreakLine is false the cell is hidden with the d-none class.
        builder.AddComponentParameter(114, "xs", 12 - Width);
        builder.AddComponentParameter(115, "Class", BreakLine ? "" : "d-none");
        builder.CloseComponent();
    }

    [Parameter]
    public string Label { get; set; }

    /// <summary>
    /// Column span out of the 12-column MudBlazor grid.
    /// </summary>
    [Parameter]
    public int Width { get; set; } = 3;

    [Parameter]
    public bool BreakLine { get; set; }

    [Parameter]
    public string GridStyle { get; set; } = string.Empty;

    [Parameter]
    public int SpaceAhead { get; set; }

    [Parameter]
    public AlsalioFilterType? FilterType { get; set; }

    /// <summary>
    /// Key/value options for the single select; when null, the select falls back to DataList.
    /// </summary>
    [Parameter]
    public List<KeyValuePair<string, string>>? DataWithKeyList { get; set; }

    /// <summary>
    /// Defaults to an empty list so the Virtualize components never receive a null Items
    /// collection.
    /// </summary>
    [Parameter]
    public List<string> DataList { get; set; } = new();


    /// <summary>
    /// Receives text, single-select, multi-select and auto-complete changes, the date range as a
    /// string, and null when a date range filter is cleared.
    /// </summary>
    [Parameter]
    public Func<string, Task> ValuesChanged { get; set; }

    [Parameter]
    public Func<DateTime?, Task> DateChanged { get; set; }

    /// <summary>
    /// Raised after ValuesChanged whenever the date range picker changes.
    /// </summary>
    [Parameter]
    public EventCallback<DateRange> OnChangeDateRange { get; set; }

    [Parameter]
    public AlsalioFilterDateParameter? DateParameter { get; set; }

    [Parameter]
    public RenderFragment? CustomTemplate { get; set; }

    [Parameter]
    public Func<string, Task<IEnumerable<string>>> SearchMethod { get; set; }


    private string ControlValue { get; set; } = string.Empty;

    /// <summary>
    /// Last range received from the picker, fed back into its DateRange parameter.
    /// </summary>
    private DateRange DateRange { get; set; }

    /// <summary>
    /// Reference fields filled by the render tree's capture calls; each stays null until its
    /// control type has been rendered.
    /// </summary>
    private MudTextField<string> _filterInputItemRef;
    private MudSelect<string> _filterSelectItemRef;
    private MudRadioGroup<string> _filterRadioItemRef;
    private MudSelect<string> _filterMultiSelectItemRef;
    private MudDatePicker _filterDateTimeItemRef;
    private MudDateRangePicker _filterDateRangeItemRef;
    private AlsalioMultiAutoComplete<string> _alsalioMultiAutoCompleteRef;


    /// <summary>
    /// The Task returned by the parent's handler is not awaited, so this returns before that
    /// handler finishes.
    /// </summary>
    private void OnValuesChanged(string value)
    {
        ValuesChanged?.Invoke(value);
    }

    private void OnDateChanged(DateTime? value)
    {
        DateChanged?.Invoke(value);
    }

    /// <summary>
    /// Stores the range first so a re-render shows it, then sends its ToIsoDateString form to
    /// ValuesChanged, then raises OnChangeDateRange with the range object.
    /// </summary>
    private void OnDateRangeChanged(DateRange dateRange)
    {
        DateRange = dateRange;

        ValuesChanged?.Invoke(dateRange.ToIsoDateString());

        OnChangeDateRange.InvokeAsync(dateRange);
    }

    /// <summary>
    /// Clears whichever control matches the current FilterType through its captured reference; a
    /// missing reference means nothing is cleared.
    /// </summary>
    public async Task ClearFilterItem()
    {
        switch (FilterType)
        {
            case AlsalioFilterType.TextOneLine:
            case AlsalioFilterType.PassWord:
                if (_filterInputItemRef != null)
                    await _filterInputItemRef.Clear();
                break;

            case AlsalioFilterType.SingleSelect:
                if (_filterSelectItemRef != null)
                    await _filterSelectItemRef.Clear();
                break;

            case AlsalioFilterType.MultiSelect:
                if (_filterMultiSelectItemRef != null)
                    await _filterMultiSelectItemRef.Clear();
                break;

            case AlsalioFilterType.Radio:
                if (_filterRadioItemRef != null)
                    await _filterRadioItemRef.ResetAsync();
                break;

            case AlsalioFilterType.Date:
                // ClearAsync is not awaited here, so this method can complete before the picker
                // has cleared.
                _filterDateTimeItemRef?.ClearAsync();
                break;

            case AlsalioFilterType.DateRange:
                // The parent receives null before the picker itself is cleared.
                ValuesChanged?.Invoke(null);
                _filterDateRangeItemRef?.ClearAsync();
                break;

            case AlsalioFilterType.MultiAutoComplete:
                // An empty list replaces the auto-complete's current selection.
                _alsalioMultiAutoCompleteRef?.SetSelectedItems(new List<string>());
                break;
            // Custom and a null FilterType both end up here and throw.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Only the auto-complete accepts a list of values; every other type throws, and if the
    /// auto-complete has not rendered yet the call does nothing.
    /// </summary>
    public Task SetListValues(List<string> values)
    {
        if (FilterType == AlsalioFilterType.MultiAutoComplete)
        {
            _alsalioMultiAutoCompleteRef?.SetSelectedItems(values);
            return Task.CompletedTask;
        }

        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Only affects the text and password fields; for other types the reference is null and nothing
    /// happens.
    /// </summary>
    public Task SetFilterValue(string text)
    {
        if (_filterInputItemRef != null)
        {
            _filterInputItemRef.SetText(text);
            Console.WriteLine("_filterInputItemRef.SetText(text)");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The result type depends on the filter: a string for text, password, single select and radio,
    /// the selected values for multi-select, and a nullable DateTime for date. Date range,
    /// auto-complete, custom and null types throw.
    /// </summary>
    public object? GetControlValue()
    {
        return FilterType switch
        {
            AlsalioFilterType.TextOneLine => _filterInputItemRef?.Value,
            AlsalioFilterType.PassWord => _filterInputItemRef?.Value,
            AlsalioFilterType.SingleSelect => _filterSelectItemRef?.Value,
            AlsalioFilterType.MultiSelect => _filterMultiSelectItemRef?.SelectedValues,
            AlsalioFilterType.Radio => _filterRadioItemRef?.Value,
            AlsalioFilterType.Date => _filterDateTimeItemRef?.Date,
            _ => throw new ArgumentOutOfRangeException(),
        };
    }
}

/// <summary>
/// Helpers that emit MudBlazor select items and Virtualize lists with sequence numbers chosen by
/// the call site, keeping each site's numbers stable.
/// </summary>
internal static class AlsalioFilterRenderExtensions
{
    /// <summary>
    /// Emits a select item with only a value, which MudBlazor then also uses as its displayed text.
    /// </summary>
    public static void CreateMudSelectItem<T>(this RenderTreeBuilder builder, int sequence, int valueSequence, T value)
    {
        builder.OpenComponent<MudSelectItem<T>>(sequence);
        builder.AddComponentParameter(valueSequence, "Value", value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Same as the overload above, but with child content that supplies the displayed text
    /// separately from the value.
    /// </summary>
    public static void CreateMudSelectItem<T>(this RenderTreeBuilder builder, int sequence, int valueSequence, T value, int childContentSequence, RenderFragment childContent)
    {
        builder.OpenComponent<MudSelectItem<T>>(sequence);
        builder.AddComponentParameter(valueSequence, "Value", value);
        builder.AddComponentParameter(childContentSequence, "ChildContent", childContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the items in Virtualize, which renders item content only for the rows in view; a List
    /// passed from the filter satisfies ICollection.
    /// </summary>
    public static void CreateVirtualize<TItem>(this RenderTreeBuilder builder, int sequence, int itemsSequence, ICollection<TItem> items, int childContentSequence, RenderFragment<TItem> childContent)
    {
        builder.OpenComponent<Virtualize<TItem>>(sequence);
        builder.AddComponentParameter(itemsSequence, "Items", items);
        builder.AddComponentParameter(childContentSequence, "ChildContent", childContent);
        builder.CloseComponent();
    }
}
