/*
 * Renders a monthly billing chart: a grid cell holding a grouped bar chart of paid, unpaid and
 * overdue amounts per month. On each parameter set, OnParametersSetAsync first calls
 * RemoveNonZeroIndexData, which copies the incoming lists into private fields and drops leading
 * months where all three amounts are zero. It then calls GetMonthlyList, which builds traces from
 * those trimmed copies. With a site code on SelectedAccount the chart shows three bars per month;
 * without one it shows a single summed Amount bar.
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
    #line 1 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
    using BraroLio.Portal.Controls.ViewModels.Dashboard;

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line 2 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
    using Plotly.Blazor.Traces;

    #line default
    #line hidden
    #nullable disable
    public partial class MonthlyBillChart : AlsalioControlComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Describes the markup: an AlsalioGridItem holding one AlsalioBarChart. It is fixed at
        /// half width on medium screens and 400px tall, with colours and tooltip taken from the
        /// parameters.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioGridItem>(0);
            __builder.AddComponentParameter(1, "xs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 19 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                                                     12

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(2, "sm", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 20 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                                                     12

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(3, "md", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 21 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                                                     6

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioBarChart>(5);
                __builder2.AddComponentParameter(6, "MinHeight", "400px");
                // Group mode draws the bars for the same month side by side rather than stacked.
                __builder2.AddComponentParameter(7, "BarMode", Plotly.Blazor.LayoutLib.BarModeEnum.Group);
                __builder2.AddComponentParameter(8, "ShowToolBar", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 24 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                                                          ShowToolbar

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddComponentParameter(9, "DownloadImageFileName", "Monthly_Billed");
                __builder2.AddComponentParameter(10, "YTitle", "Cost ($)");
                __builder2.AddComponentParameter(11, "Title", "Monthly Billed");
                __builder2.AddComponentParameter(12, "EnableDataDownload", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 28 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                                                    false

#line default
#line hidden
#nullable disable
                ));
                // An empty list, null or the built traces, depending on which path GetMonthlyList
                // took.
                __builder2.AddComponentParameter(13, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 29 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                      _monthlyBilledChartData

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddComponentParameter(14, "ToolTip", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 30 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                  ToolTip

#line default
#line hidden
#nullable disable
                ));
                // The colour list is supplied directly by the caller rather than from shared app
                // state.
                __builder2.AddComponentParameter(15, "ColorWay", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
#nullable restore
#line 31 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
                        ComponentColorsList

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
#line 37 "/home/dev/BraroLio.Portal/BraroLio.Portal.MAUI/BraroLio.Portal.Controls/Pages/Controls/GeneralControls/MonthlyBillChart.razor"
       
    [Parameter]
    public bool ShowToolbar {get;set;} = true;
    /// <summary>
    /// Only SiteCode is read: a null or empty site code switches the chart to a single totalled
    /// series.
    /// </summary>
    [Parameter]
    public AccountItemViewModel? SelectedAccount{get;set;}
    /// <summary>
    /// Expected to line up by index with Paid, Unpaid and Overdue. Trimming in
    /// RemoveNonZeroIndexData happens only when all four lists have the same length.
    /// </summary>
    [Parameter]
    public List<DateTime>? TimeList{get;set;}
    
    [Parameter]
    public List<decimal>? Paid{get;set;}
    
    [Parameter]
    public List<decimal>? Unpaid{get;set;}
    [Parameter]
    public List<decimal>? Overdue{get;set;}
    [Parameter]
    public List<object>? ComponentColorsList{get;set;}
    
    [Parameter]
    public string? ToolTip{get;set;}
    
    /// <summary>
    /// Traces handed to the chart; replaced on every parameter set.
    /// </summary>
    private List<ITrace>? _monthlyBilledChartData;
    /// <summary>
    /// Working copies of the parameters, written by RemoveNonZeroIndexData and read by
    /// GetMonthlyList, so trimming leaves the caller's lists unchanged.
    /// </summary>
    private List<DateTime>? _timeList;
    private List<decimal>? _paid;
    private List<decimal>? _unpaid;
    private List<decimal>? _overdue;
    
    protected override Task OnParametersSetAsync()
    {   
        // Must run before GetMonthlyList, which reads the trimmed private copies rather than the
        // parameters.
        RemoveNonZeroIndexData();
        GetMonthlyList();
        return base.OnParametersSetAsync();
    }
    
    private void GetMonthlyList()
    {       

        // Labels take the form three-letter month, hyphen, two-digit year, boxed to object for
        // Plotly's X values. The result is null when the time list is null.
        List<object>? labelsLiteral = _timeList?.Select(date => date.ToString("MMM-yy"))
                                             .Cast<object>()
                                             .ToList();

        // Convert the collections to List<object>
        var _paidLiteral = _paid?.Cast<object>().ToList();
        var _unpaidLiteral = _unpaid?.Cast<object>().ToList();
        var _overdueLiteral = _overdue?.Cast<object>().ToList();
        
        // Chooses between the per-status bars and the single totalled bar below.
        bool zeroAtAll = string.IsNullOrEmpty(SelectedAccount?.SiteCode);
        // Cleared so that paths which build nothing leave the chart with no data rather than stale
        // traces.
        _monthlyBilledChartData = null;
        
        // Returns an empty trace list when there is no data at all or when the three sums add up
        // to zero. The addition is lifted over nullable decimals: if any list is null the total is
        // null, null == 0 is false, and the method carries on. Example: sums of 0, 0 and 0 return
        // early, but sums of 10, 0 and null do not.
        if((_timeList == null && _paid == null && _unpaid == null && _overdue == null ) || (_paid?.Sum() + _unpaid?.Sum() + _overdue?.Sum() == 0))
        {
            _monthlyBilledChartData = new List<ITrace>();
            return;
        }
        if(zeroAtAll == false)
        {
            // The count sum is null if any list is null, and null > 0 is false. The three bars are
            // therefore built only when all three lists exist; otherwise the data stays null.
            if((_paid?.Count + _unpaid?.Count + _overdue?.Count) > 0)
            {
                // The names Paid, Unpaid and Overdue label the three series, with one bar of each
                // per month.
                _monthlyBilledChartData = new List<ITrace>
                {
                    new Bar () { X = labelsLiteral, Y = _paidLiteral ?? new(), Name = "Paid" } 
                    ,new Bar () { X = labelsLiteral, Y = _unpaidLiteral ?? new(), Name = "Unpaid" } 
                    ,new Bar () { X = labelsLiteral, Y = _overdueLiteral ?? new(), Name = "Overdue" } 
                };
            }
        }
        if(zeroAtAll)
        {
            if((_paid?.Count + _unpaid?.Count + _overdue?.Count) > 0)
            {
                // Adds the three series month by month. Zip stops at the shortest list, so unequal
                // lengths drop trailing months. Example: paid 10 and 5, unpaid 2 and 0, and
                // overdue 1 and 3 give totals of 13 and 8.
                var dataTotal = _paid.Zip(_unpaid, (p, u) => p + u)
                                .Zip(_overdue, (pu, o) => pu + o);

                _monthlyBilledChartData = new List<ITrace>
                {
                    new Bar () { X = labelsLiteral, Y =  dataTotal != null ?  dataTotal.Cast<object>().ToList() : new(), Name = "Amount" } 
                };
            }

        }
                

    }
    /// <summary>
    /// Copies the parameter lists and trims leading months in which paid, unpaid and overdue are
    /// all zero. Trimming happens only when all four lists exist, their lengths match and at least
    /// one series has a non-zero sum; otherwise the untrimmed copies are kept. Example: paid 0, 0,
    /// 10, 5, unpaid 0, 0, 0, 2 and overdue all zero give index 2, leaving two months.
    /// </summary>
    private void RemoveNonZeroIndexData()
    {
        // Create copies of the original lists
        _timeList = TimeList != null ? new List<DateTime>(TimeList) : null;
        _paid = Paid != null ? new List<decimal>(Paid) : null;
        _unpaid = Unpaid != null ? new List<decimal>(Unpaid) : null;
        _overdue = Overdue != null ? new List<decimal>(Overdue) : null;

        // Check that all lists are not null, not all zero, and of the same length
        if (_timeList is not null && _paid is not null && _unpaid is not null && _overdue is not null &&
            !(_paid.Sum() == 0 && _unpaid.Sum() == 0 && _overdue.Sum() == 0) &&
            _timeList.Count == _paid.Count && _timeList.Count == _unpaid.Count && _timeList.Count == _overdue.Count) 
        {
            // Stays 0 when the first month already has a value, so nothing is removed.
            int nonZeroIndex = 0;
            for (int i = 0; i < _timeList.Count; i++)
            {
                // Stops at the first month where any of the three amounts is non-zero. Such a
                // month exists, since at least one series has a non-zero sum.
                if (!(_paid[i] == 0 && _unpaid[i] == 0 && _overdue[i] == 0))
                {
                    nonZeroIndex = i;
                    break;
                }
            }

            // Remove data up to the first non-zero element
            _timeList = _timeList.Skip(nonZeroIndex).ToList();
            _paid = _paid.Skip(nonZeroIndex).ToList();
            _unpaid = _unpaid.Skip(nonZeroIndex).ToList();
            _overdue = _overdue.Skip(nonZeroIndex).ToList();
        }
    }


#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
