/*
 * Renders a dense MudBlazor toolbar for a chart page by building the render tree by hand. The
 * toolbar holds an aggregation-level menu, a date range picker with preset ranges, and a switch
 * between centralized and dispersed view. User choices are kept in the component's own fields and
 * passed up through the EventCallback parameters. Date and aggregation changes reach the parent
 * only when IsApiCallAllowed passes. That check blocks hourly and 30-minute aggregation over
 * ranges longer than _maxDayRange days, using the range read from the captured picker. The view
 * switch always notifies the parent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plotly.Blazor;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioMultiGraphToolbar : ComponentBase
{
    /// <summary>
    /// SVG markup fragments, passed unchanged as icon parameters to the menu and the view-mode
    /// chip.
    /// </summary>
    private const string ArrowDownIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";

    private const string CentralizedViewIcon =
        "<g fill-rule=\"evenodd\"><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 3v8h8V3H3zm6 6H5V5h4v4zm-6 4v8h8v-8H3zm6 6H5v-4h4v4zm4-16v8h8V3h-8zm6 6h-4V5h4v4zm-6 4v8h8v-8h-8zm6 6h-4v-4h4v4z\"/></g>";

    private const string DispersedViewIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 21h18v-2H3v2zm0-4h18v-2H3v2zm0-4h18v-2H3v2zm0-4h18V7H3v2zm0-6v2h18V3H3z\"/>";

    [Parameter] public PlotlyChart ChartRef { get; set; }
    [Parameter] public string ChartId { get; set; }
    /// <summary>
    /// Bound to the picker, but the component also overwrites it locally on picker changes and
    /// preset clicks, so a parent re-render with a different value replaces the local one.
    /// </summary>
    [Parameter] public DateRange DateRange { get; set; }
    [Parameter] public EventCallback<DateRange> OnChangeDate { get; set; }
    [Parameter] public EventCallback<AggregationLevel> OnChangeAggregationLevel { get; set; }
    [Parameter] public EventCallback<int> OnChangeChartsPerRow { get; set; }
    [Parameter] public EventCallback<bool> OnChangeViewMode { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudToolBar>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "Style", "padding:0; background-color: #FAFAFA");
        // The toolbar body is a method group cast to RenderFragment, so it is rebuilt from the
        // current field values each time this component renders.
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildToolBarContent);
        builder.CloseComponent();

        // Global style that lets inline picker elements grow inside the toolbar's flex row.
        builder.AddMarkupContent(4, "<style>\r\n    .mud-picker-inline{\r\n        flex: 1 1 !important;\r\n    }\r\n</style>");
    }

    private void BuildToolBarContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenu>(0);
        builder.AddComponentParameter(1, "EndIcon", ArrowDownIcon);
        // _aggregationText starts null, so the menu label is empty until an item is chosen.
        builder.AddComponentParameter(2, "Label", _aggregationText);
        builder.AddComponentParameter(3, "Color", Color.Default);
        builder.AddComponentParameter(4, "Variant", Variant.Text);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildAggregationMenuItems);
        builder.CloseComponent();

        builder.OpenComponent<MudDateRangePicker>(6);
        builder.AddComponentParameter(7, "Style", "max-width: 250px; margin: 0 0 8px 5px;flex: 1 1");
        builder.AddComponentParameter(8, "DateRange", DateRange);
        builder.AddComponentParameter(9, "Editable", true);
        builder.AddComponentParameter(10, "DateRangeChanged",
            EventCallback.Factory.Create<DateRange>(this, HandleDateRangeChanged));
        builder.AddComponentParameter(11, "AutoClose", true);
        builder.AddComponentParameter(12, "PickerActions",
            (RenderFragment<MudPicker<DateTime?>>)(_ => BuildPickerActions));
        // Captures the picker so SelectDateRange can close it and IsApiCallAllowed can read its
        // range; the field stays null until the first render has run.
        builder.AddComponentReferenceCapture(13, picker => _picker = (MudDateRangePicker)picker);
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(14);
        builder.CloseComponent();

        builder.OpenComponent<MudTooltip>(15);
        builder.AddComponentParameter(16, "Text", "Switch compare mode");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(switchBuilder =>
        {
            switchBuilder.OpenComponent<MudSwitch<bool>>(0);
            switchBuilder.AddComponentParameter(1, "Size", Size.Medium);
            switchBuilder.AddComponentParameter(2, "Value", _isSingleView);
            switchBuilder.AddComponentParameter(3, "ValueChanged",
                EventCallback.Factory.Create<bool>(this, async isChecked =>
                {
                    // The field is set before awaiting the parent, so the chip below shows the new
                    // mode when the component re-renders after the callback.
                    _isSingleView = isChecked;
                    await HandleViewModeChanged();
                }));
            switchBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "style", "min-width: 165px");
        // The two branches use sequence bases 20 and 30, and each chip takes six numbers, so the
        // ranges 20–25 and 30–35 never overlap.
        if (_isSingleView)
        {
            AddViewModeChip(builder, 20, CentralizedViewIcon, "Centralized View");
        }
        else
        {
            AddViewModeChip(builder, 30, DispersedViewIcon, "Dispersed View");
        }
        builder.CloseElement();
    }

    private void BuildAggregationMenuItems(RenderTreeBuilder builder)
    {
        // Hourly and 30-minute items pass limitedByRange, so they are disabled for ranges over the
        // limit; bases step by 10 because each item uses up to four sequence numbers.
        AddAggregationMenuItem(builder, 0, AggregationLevel.Hourly, AggregationLevel.Hourly.ToString(), true);
        AddAggregationMenuItem(builder, 10, AggregationLevel.Daily, AggregationLevel.Daily.ToString(), false);
        AddAggregationMenuItem(builder, 20, AggregationLevel.Weekly, AggregationLevel.Weekly.ToString(), false);
        AddAggregationMenuItem(builder, 30, AggregationLevel.Monthly, AggregationLevel.Monthly.ToString(), false);
        AddAggregationMenuItem(builder, 40, AggregationLevel.M30, "30 Minutes", true);
    }

    private void AddAggregationMenuItem(RenderTreeBuilder builder, int sequence, AggregationLevel level, string text, bool limitedByRange)
    {
        builder.OpenComponent<MudMenuItem>(sequence);
        builder.AddComponentParameter(sequence + 1, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAggregationLevelChanged(level)));
        // Unlimited items skip sequence+2; sequence numbers must stay fixed per position for
        // diffing, not contiguous.
        if (limitedByRange)
        {
            // This reads the DateRange parameter, whereas IsApiCallAllowed reads the picker's own
            // range.
            builder.AddComponentParameter(sequence + 2, "Disabled", IsDateRangeLongerThanDays(DateRange, _maxDayRange));
        }
        builder.AddComponentParameter(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    private void BuildPickerActions(RenderTreeBuilder builder)
    {
        AddPresetRangeButton(builder, 0, "Last year", () => DateTime.Now.AddYears(-1));
        AddPresetRangeButton(builder, 10, "Last 3 months", () => DateTime.Now.AddMonths(-3));
        AddPresetRangeButton(builder, 20, "Last month", () => DateTime.Now.AddMonths(-1));
        AddPresetRangeButton(builder, 30, "Last week", () => DateTime.Now.AddDays(-7));
    }

    private void AddPresetRangeButton(RenderTreeBuilder builder, int sequence, string text, Func<DateTime> start)
    {
        builder.OpenComponent<MudButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", "mr-auto align-self-start");
        builder.AddComponentParameter(sequence + 2, "OnClick",
            EventCallback.Factory.Create<MouseEventArgs>(this,
                () => SelectDateRange(new DateRange(start().Date, DateTime.Now.Date))));
        builder.AddComponentParameter(sequence + 3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    private static void AddViewModeChip(RenderTreeBuilder builder, int sequence, string icon, string text)
    {
        builder.OpenComponent<MudChip<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Icon", icon);
        builder.AddComponentParameter(sequence + 2, "Label", true);
        builder.AddComponentParameter(sequence + 3, "Color", Color.Warning);
        builder.AddComponentParameter(sequence + 4, "Style", "color:black;");
        builder.AddComponentParameter(sequence + 5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Stores the picked range and forwards it only when IsApiCallAllowed passes; the forward is
    /// not awaited.
    /// </summary>
    private void HandleDateRangeChanged(DateRange dateRange)
    {
        DateRange = dateRange;

        if (IsApiCallAllowed())
        {
            OnChangeDate.InvokeAsync(dateRange);
        }

    }

    private void HandleAggregationLevelChanged(AggregationLevel aggregationLevel)
    {
        // M30 gets the same readable label as its menu item, while other levels show their enum
        // name. Both fields change even when the parent is not notified below, so the label can
        // show a level the parent never received.
        if (aggregationLevel.ToString() == "M30")
        {
            _aggregationText = "30 Minutes";
            _aggregationLevel = AggregationLevel.M30;
        }
        else
        {
            
            _aggregationText = aggregationLevel.ToString();
            _aggregationLevel = aggregationLevel;
        }
        

        // Runs after _aggregationLevel is updated, so the check judges the newly chosen level.
        if (IsApiCallAllowed())
        {
            OnChangeAggregationLevel.InvokeAsync(aggregationLevel);
        }

    }

    void SelectDateRange(DateRange dateRange)
    {
        // A preset click does nothing until the picker reference is captured. Otherwise it sets
        // the bound range and closes the picker with CloseAsync(true), without calling
        // OnChangeDate itself.
        if (_picker == null)
            return;

        DateRange = dateRange;
        _picker?.CloseAsync(true);
    }


    private async Task HandleViewModeChanged()
    {

        await OnChangeViewMode.InvokeAsync(_isSingleView);

    }

    private void HandleChartsPerRowChanged(int chartsPerRow)
    {
        // Counts 1 to 4 become words; any other count leaves the text empty but is still passed to
        // the parent.
        _chartsPerRowText = chartsPerRow switch
        {
            1 => "One",
            2 => "Two",
            3 => "Three",
            4 => "Four",
            _ => string.Empty
        };

        OnChangeChartsPerRow.InvokeAsync(chartsPerRow);
    }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    MudDateRangePicker _picker;

    /// <summary>
    /// Static, so this day limit is shared by every instance of the toolbar.
    /// </summary>
    static int _maxDayRange = 365;

    /// <summary>
    /// Defaults to false, so the dispersed-view chip shows on the first render.
    /// </summary>
    bool _isSingleView;
    string _aggregationText;
    AggregationLevel _aggregationLevel;
    string _chartsPerRowText;

    /// <summary>
    /// Returns false when either end is missing. Start minus End is usually negative, so the ratio
    /// is made absolute. A 400-day range gives -400/365 ≈ -1.10, absolute value 1.10 &gt; 1, so
    /// true; exactly 365 days gives 1.0, so false.
    /// </summary>
    private static bool IsDateRangeLongerThanDays(DateRange dateRange, int days)
    {
        if ((dateRange?.Start == null || dateRange.End == null))
        {
            return false;
        }
        
        var span = dateRange.Start - dateRange.End;
        var difference = span?.Days;

        double result = Math.Abs(Convert.ToInt32(difference) / (double)days);

        return difference != null && result > 1;
    }

    private bool IsApiCallAllowed()
    {


        // Allowed when the picker's range is within the limit, or when the level is neither Hourly
        // nor M30. With no captured picker the range counts as unset, so the call is allowed.
        return !IsDateRangeLongerThanDays(_picker?.DateRange, _maxDayRange) ||
               !(_aggregationLevel == AggregationLevel.Hourly || _aggregationLevel == AggregationLevel.M30);
    }
}
