/*
 * Renders a daily generation chart: a responsive grid cell holding a stacked bar chart whose
 * traces are rebuilt from the series parameters each time parameters are set. OnParametersSetAsync
 * calls GetDailyList, which turns TimeList into text labels and pairs them with the Actual,
 * Estimated, Missing, Substituted, Last Year and Final series. BuildRenderTree then hands that
 * trace list to the chart through the _dailyConsumptionChartData field. The colour sequence comes
 * from the cascading AppState, and the grid width, height and toolbar can be set by the caller.
 */
#pragma warning disable 1591

namespace BraroLio.Portal.Controls.GeneralControls
{
    #line default
    using global::System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Plotly.Blazor;
    #nullable restore
    #line 1 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 2 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
    using Plotly.Blazor.Traces;

    #line default
    #line hidden
    #nullable disable
    public partial class DailyGenerationChart : AlsalioControlComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Describes the markup: an AlsalioGridItem whose child content is one AlsalioBarChart. The
        /// integer passed with each call is a fixed sequence number that Blazor uses to match this
        /// output against the previous render, so each must stay unique and unchanged within the
        /// method.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioGridItem>(0);
            // Full width on extra-small and small screens, while the medium width comes from the
            // Md parameter, which is 6 unless the caller sets it.
            __builder.AddComponentParameter(1, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 16 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                     12

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(2, "sm", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 17 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                     12

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(3, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 18 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                     Md

#line default
#line hidden
#nullable disable
            ));
            // The chart is passed as the grid item's child content, so it renders inside the grid
            // cell.
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioBarChart>(5);
                __builder2.AddComponentParameter(6, "MinHeight", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 20 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                MinHeight

#line default
#line hidden
#nullable disable
                ));
                // Stack mode places the bar traces for the same label on top of one another, so
                // each day's column shows the sum of its categories.
                __builder2.AddComponentParameter(7, "BarMode", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 20 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                       Plotly.Blazor.LayoutLib.BarModeEnum.Stack

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddComponentParameter(8, "DownloadImageFileName", "Daily_Generation");
                __builder2.AddComponentParameter(9, "ShowToolBar", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 22 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                                       ShowToolbar

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddComponentParameter(10, "YTitle", "kWh");
                __builder2.AddComponentParameter(11, "Title", "Daily Generation");
                __builder2.AddComponentParameter(12, "EnableDataDownload", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 25 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                                                    false

#line default
#line hidden
#nullable disable
                ));
                // Null when Actual was null or empty at the last parameter set; otherwise it holds
                // the six traces built by GetDailyList.
                __builder2.AddComponentParameter(13, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 26 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                      _dailyConsumptionChartData

#line default
#line hidden
#nullable disable
                ));
                // If no AppState cascades down, the null-conditional passes null as the colour
                // list.
                __builder2.AddComponentParameter(14, "ColorWay", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 27 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
                        AppState?.ChartColorWay

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
#nullable restore
#line 32 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/DailyGenerationChart.razor"
       
    /// <summary>
    /// Supplied by an ancestor cascading value rather than by the caller; only its ChartColorWay is
    /// read here.
    /// </summary>
    [CascadingParameter]
    public global::BraroLio.Portal.Model.AppState? AppState { get; set; }
    /// <summary>
    /// One entry per day; each becomes an x-axis label shared by every trace, so the series lists
    /// are expected to line up with it by index.
    /// </summary>
    [Parameter]
    public List<DateTime> TimeList{get;set;}

    /// <summary>
    /// Gates the whole chart: GetDailyList builds traces only when this list holds at least one
    /// value.
    /// </summary>
    [Parameter]
    public List<decimal> Actual{get;set;}
    
    [Parameter]
    public List<decimal> Final{get;set;}
    /// <summary>
    /// Optional like Missing; a null series is drawn as an empty trace.
    /// </summary>
    [Parameter]
    public List<decimal>? Substituted{get;set;}
    [Parameter]
    public List<decimal>? Missing{get;set;}
    
    /// <summary>
    /// Drawn as a line with markers over the bars rather than as a bar.
    /// </summary>
    [Parameter]
    public List<decimal> LastYear{get;set;}
    
    [Parameter]
    public List<decimal> Estimated{get;set;}
    [Parameter]
    public bool ShowToolbar {get;set;} = true;
    [Parameter]
    public int Md {get;set;} = 6;
    [Parameter]
    public string MinHeight{get;set;} = "400px";

    /// <summary>
    /// Trace list passed to the chart; rebuilt from scratch on every parameter set.
    /// </summary>
    List<ITrace>? _dailyConsumptionChartData = null;
    protected override Task OnParametersSetAsync()
    {   
        // Runs synchronously before the base call, so the trace list is current for the render
        // that follows a parameter change.
        GetDailyList();
        return base.OnParametersSetAsync();
    }
    private void GetDailyList()
    {       

        // Formats each day as two-digit day, abbreviated month and two-digit year, then boxes the
        // strings to object because Plotly trace X values are object lists. Stays null when
        // TimeList is null.
        List<object>? idLiteral = TimeList?.Select(date => date.ToString("dd MMM yy")).Cast<object>().ToList();

        // Cleared first, so that if Actual becomes empty the chart drops the traces from an
        // earlier set instead of showing stale data.
        _dailyConsumptionChartData = null;

        // A null Actual also makes this false, because a lifted null compared with 0 is false.
        if(Actual?.Count > 0)
        {
            // Plotly draws traces in list order: the Actual, Estimated, Missing and Substituted
            // bars, then the Last Year line, then the Final bar. A null series falls back to an
            // empty list, so its trace still exists by name but draws nothing.
            _dailyConsumptionChartData = new List<ITrace>
            {
                new Bar () { X = idLiteral, Y = Actual?.Cast<object>().ToList() ?? new(), Name = "Actual" } 
                ,new Bar () { X = idLiteral, Y = Estimated?.Cast<object>().ToList() ?? new(), Name = "Estimated" } 
                ,new Bar () { X = idLiteral, Y = Missing?.Cast<object>().ToList() ?? new(), Name = "Missing" } 
                ,new Bar () { X = idLiteral, Y = Substituted?.Cast<object>().ToList() ?? new(), Name = "Substituted" } 
                ,new Scatter () { X = idLiteral, Y = LastYear?.Cast<object>().ToList() ?? new(),Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines | Plotly.Blazor.Traces.ScatterLib.ModeFlag.Markers, Name = "Last Year" } 
                ,new Bar () { X = idLiteral, Y = Final?.Cast<object>().ToList() ?? new(), Name = "Final" } 
            };
        }
    }

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
