/*
 * Renders a dense toolbar that sits beside a Plotly chart and turns user input into either
 * JavaScript calls on that chart or callbacks to the parent component. The icon buttons pass
 * `ChartId` and a CSS selector to the `triggerElement` JavaScript function. The date picker,
 * metric multi-select and aggregation menu each keep their own current value in this component and
 * report changes through an `EventCallback` parameter. Render output is built by hand with
 * `RenderTreeBuilder`, and the small helper methods wrap each repeated control in its own region.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Plotly.Blazor;
using System.Collections.Generic;
using System;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public class AlsalioGraphToolbar : ComponentBase
    {
        /// <summary>
        /// SVG markup fragments passed as the `Icon` value of the toolbar's icon buttons and of the
        /// aggregation menu.
        /// </summary>
        private const string ResetAxesIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>";
        private const string PanIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.54 5.54L13.77 7.3 12 5.54 10.23 7.3 8.46 5.54 12 2zm2.92 10l-1.76-1.77L18.46 12l-1.76-1.77 1.76-1.77L22 12zm-10 2.92l1.77-1.76L12 18.46l1.77-1.76 1.77 1.76L12 22zm-2.92-10l1.76 1.77L5.54 12l1.76 1.77-1.76 1.77L2 12z\"/><circle cx=\"12\" cy=\"12\" r=\"3\"/>";
        private const string ZoomCursorIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/><path d=\"M12 10h-2v2H9v-2H7V9h2V7h1v2h2v1z\"/>";
        private const string ZoomInIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M13 7h-2v4H7v2h4v4h2v-4h4v-2h-4V7zm-1-5C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string ZoomOutIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 11v2h10v-2H7zm5-9C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8z\"/>";
        private const string AutoScaleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14H5v5h5v-2H7v-3zm-2-4h2V7h3V5H5v5zm12 7h-3v2h5v-5h-2v3zM14 5v2h3v3h2V5h-5z\"/>";
        private const string DropDownIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";
        private const string DownloadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M14.12 4l1.83 2H20v12H4V6h4.05l1.83-2h4.24M15 2H9L7.17 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2h-3.17L15 2zm-3 7c1.65 0 3 1.35 3 3s-1.35 3-3 3-3-1.35-3-3 1.35-3 3-3m0-2c-2.76 0-5 2.24-5 5s2.24 5 5 5 5-2.24 5-5-2.24-5-5-5z\"/>";

        /// <summary>
        /// Filled by the component reference capture during render, so it stays null until the
        /// picker has rendered once; `SelectDateRange` checks for that.
        /// </summary>
        private MudDateRangePicker _picker;
        [Parameter]
        public PlotlyChart ChartRef { get; set; }
        [Parameter]
        public string ChartId { get; set; }
        [Parameter]
        public DateRange DateRange { get; set; }
        [Parameter]
        public EventCallback<DateRange> OnChangeDate { get; set; }

        [Parameter]
        public EventCallback<AggregationLevel> OnChangeAggregationLevel { get; set; }
        /// <summary>
        /// Starts null, so the aggregation menu shows no label until the user first chooses a level
        /// in `HandleAggregationLevelChanged`.
        /// </summary>
        private string _aggregationText;

        [Parameter]
        public EventCallback<IEnumerable<string>> OnChangeMetricFilter { get; set; }

        [Parameter]
        public IEnumerable<string> SelectedMetric { get; set; }
        /// <summary>
        /// The fixed choices in the metric multi-select; each string is both the item's value and
        /// its visible text.
        /// </summary>
        string[] _metric = { "Circuit", "Interconnect", "HVDC", };

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudToolBar>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "Style", "padding:0; background-color: #FAFAFA");
            // The sequence numbers given directly in this fragment keep rising from 4 to 46. The
            // helper calls use their number only to open a region, which starts its own numbering.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(toolbar =>
            {
                AddToolButton(toolbar, 4, "Reset axes", ResetAxesIcon, ResetAxes, null);
                AddToolButton(toolbar, 5, "Pan cursor", PanIcon, PanCursor, null);
                AddToolButton(toolbar, 6, "Zoom cursor", ZoomCursorIcon, ZoomCursor, null);
                AddToolButton(toolbar, 7, "Zoom in", ZoomInIcon, ZoomIn, null);
                // Passing a color sets it explicitly, while null leaves the attribute out so the
                // button keeps the library default.
                AddToolButton(toolbar, 8, "Zoom out", ZoomOutIcon, ZoomOut, Color.Inherit);
                AddToolButton(toolbar, 9, "Auto scale", AutoScaleIcon, AutoScale, Color.Inherit);

                toolbar.OpenComponent<MudDateRangePicker>(10);
                toolbar.AddAttribute(11, "Style", "max-width: 250px; margin: 0 0 8px 5px;flex: 1 1");
                toolbar.AddAttribute(12, "DateRange", DateRange);
                toolbar.AddAttribute(13, "Editable", true);
                toolbar.AddAttribute(14, "DateRangeChanged", EventCallback.Factory.Create<DateRange>(this, HandleDateRangeChanged));
                toolbar.AddAttribute(15, "AutoClose", true);
                // Extra buttons in the picker's action area that fill in common ranges ending
                // today.
                toolbar.AddAttribute(16, "PickerActions", (RenderFragment<MudPicker<DateTime?>>)(context => actions =>
                {
                    AddPresetButton(actions, 17, "Last year", now => now.AddYears(-1));
                    AddPresetButton(actions, 18, "Last 3 months", now => now.AddMonths(-3));
                    AddPresetButton(actions, 19, "Last month", now => now.AddMonths(-1));
                    AddPresetButton(actions, 20, "Last week", now => now.AddDays(-7));
                }));
                toolbar.AddComponentReferenceCapture(21, value => _picker = (MudDateRangePicker)value);
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudSpacer>(22);
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudSelect<string>>(23);
                toolbar.AddAttribute(24, "Style", "max-width: 250px;margin: 0 0 16px 5px;flex: 1 1");
                // The parent is notified only when the dropdown closes. Individual clicks just
                // update `SelectedMetric` through `SelectedValuesChanged`, so one message carries
                // the whole final selection.
                toolbar.AddAttribute(25, "OnClose", EventCallback.Factory.Create(this, HandleMetricSelectionChange));
                // Keeps the select's text fixed no matter which metrics are chosen.
                toolbar.AddAttribute(26, "MultiSelectionTextFunc", new Func<List<string>, string>(GetMultiSelectionText));
                toolbar.AddAttribute(27, "MultiSelection", true);
                toolbar.AddAttribute(28, "SelectedValues", SelectedMetric);
                toolbar.AddAttribute(29, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, value => SelectedMetric = value));
                toolbar.AddAttribute(30, "ChildContent", (RenderFragment)(items =>
                {
                    // Each item reuses sequence 31 on every pass of the loop; items are told apart
                    // by their position in the list.
                    foreach (var item in _metric)
                    {
                        items.OpenComponent<MudSelectItem<string>>(31);
                        items.AddAttribute(32, "Value", item);
                        items.AddAttribute(33, "ChildContent", (RenderFragment)(text => text.AddContent(34, item)));
                        items.CloseComponent();
                    }
                }));
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudMenu>(35);
                toolbar.AddAttribute(36, "EndIcon", DropDownIcon);
                toolbar.AddAttribute(37, "Label", _aggregationText);
                toolbar.AddAttribute(38, "Color", Color.Default);
                toolbar.AddAttribute(39, "Variant", Variant.Text);
                toolbar.AddAttribute(40, "ChildContent", (RenderFragment)(menu =>
                {
                    // Most items pass the enum value itself as the label, and `AddContent` renders
                    // it through `ToString`, e.g. "Week". Only `M30` gets a written-out label.
                    AddAggregationItem(menu, 41, AggregationLevel.Day, AggregationLevel.Day);
                    AddAggregationItem(menu, 42, AggregationLevel.Week, AggregationLevel.Week);
                    AddAggregationItem(menu, 43, AggregationLevel.Month, AggregationLevel.Month);
                    AddAggregationItem(menu, 44, AggregationLevel.Year, AggregationLevel.Year);
                    AddAggregationItem(menu, 45, AggregationLevel.M30, "30 Minutes");
                }));
                toolbar.CloseComponent();

                AddToolButton(toolbar, 46, "Download Image", DownloadIcon, DownloadImage, null);
            }));
            builder.CloseComponent();
            // Added after the toolbar closes, so this style block sits next to it rather than
            // inside it; it makes the inline picker grow with the toolbar's flex layout.
            builder.AddMarkupContent(47, "<style>\r\n    .mud-picker-inline{\r\n        flex: 1 1 !important;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Wraps a tooltip around an icon button. Each call opens a region at the given sequence,
        /// so the inner numbers 0–6 can repeat across calls without breaking render-tree diffing.
        /// The `color` attribute is added only when a value is given, which shifts nothing because
        /// sequence numbers, not positions, identify attributes.
        /// </summary>
        private void AddToolButton(RenderTreeBuilder builder, int sequence, string tooltip, string icon, Action onClick, Color? color)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTooltip>(0);
            builder.AddAttribute(1, "Text", tooltip);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIconButton>(3);
                content.AddAttribute(4, "Icon", icon);
                if (color.HasValue)
                {
                    content.AddAttribute(5, "Color", color.Value);
                }
                content.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds one picker preset button. `getStart` maps the current time to the range start,
        /// and the time of day is dropped. For example, at 10:30 on the 15th, "Last month" gives
        /// midnight on the 15th of the previous month through today's date at midnight.
        /// </summary>
        private void AddPresetButton(RenderTreeBuilder builder, int sequence, string label, Func<DateTime, DateTime> getStart)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            builder.AddAttribute(1, "Class", "mr-auto align-self-start");
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Both ends use `.Date`, so the range covers whole days and `DateTime.Now` is read
                // separately for start and end.
                DateTime? start = getStart(DateTime.Now).Date;
                SelectDateRange(new DateRange(start, DateTime.Now.Date));
            }));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(4, label)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// `label` is typed as `object` so callers can pass either an enum value or a string; the
        /// region gives each menu item its own sequence scope.
        /// </summary>
        private void AddAggregationItem(RenderTreeBuilder builder, int sequence, AggregationLevel level, object label)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudMenuItem>(0);
            // The lambda captures `level`, so each item reports its own aggregation level when
            // clicked.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleAggregationLevelChanged(level)));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(3, label)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Called when the picker raises `DateRangeChanged`. It stores the new range first so the
        /// next render feeds it back to the picker, then forwards it to the parent without
        /// awaiting.
        /// </summary>
        private void HandleDateRangeChanged(DateRange dateRange)
        {
            DateRange = dateRange;
            OnChangeDate.InvokeAsync(dateRange);
        }
        /// <summary>
        /// Keeps the menu label in step with the item text: `M30` becomes "30 Minutes" and every
        /// other level shows its enum name. The parent is notified afterwards without awaiting.
        /// </summary>
        private void HandleAggregationLevelChanged(AggregationLevel aggregationLevel)
        {
            if (aggregationLevel.ToString() == "M30")
            {
                _aggregationText = "30 Minutes";
            }
            else
            {
                _aggregationText = aggregationLevel.ToString();
            }
            OnChangeAggregationLevel.InvokeAsync(aggregationLevel);
        }
        private void HandleMetricSelectionChange()
        {
            OnChangeMetricFilter.InvokeAsync(SelectedMetric);
        }
        /// <summary>
        /// Used by the preset buttons. It does nothing before the picker reference has been
        /// captured; otherwise it stores the range and closes the picker, passing true to
        /// `CloseAsync`.
        /// </summary>
        private void SelectDateRange(DateRange dateRange)
        {
            if (_picker == null)
                return;

            DateRange = dateRange;
            _picker?.CloseAsync(true);
        }

        /// <summary>
        /// Like the other chart actions, this sends `ChartId` and a selector for the anchor whose
        /// `data-title` matches the wanted chart control to the `triggerElement` JavaScript
        /// function. The call's task is not awaited, so the handler returns at once.
        /// </summary>
        private void ZoomIn()
        {
            Console.WriteLine($"ZoomIn");
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom in']");
        }

        private void ZoomOut()
        {
            Console.WriteLine($"ZoomOut");
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom out']");
        }

        private void AutoScale()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Autoscale']");
            Console.WriteLine($"AutoScale");
        }

        private void ResetAxes()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Reset axes']");
            Console.WriteLine($"ResetAxes");
        }

        private void PanCursor()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Pan']");
            Console.WriteLine($"ResetAxes");
        }

        private void ZoomCursor()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Zoom']");
            Console.WriteLine($"ResetAxes");
        }
        /// <summary>
        /// Uses the same `triggerElement` call with the selector for the anchor titled "Download
        /// plot as a png".
        /// </summary>
        private void DownloadImage()
        {
            JsRuntime.InvokeVoidAsync("triggerElement", ChartId, "a[data-title='Download plot as a png']");
        }
        /// <summary>
        /// Ignores `selectedValues` and always returns the same caption, so the select shows a
        /// fixed title instead of the chosen metrics.
        /// </summary>
        private string GetMultiSelectionText(List<string> selectedValues)
        {
            return "Metric Type";
        }
    }
}
