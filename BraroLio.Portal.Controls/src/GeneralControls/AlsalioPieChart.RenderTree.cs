/*
 * Renders a pie chart by handing this component's parameters, plus the Config and Layout built in
 * SetConfig, to the shared AlsalioChart with the chart type fixed to Pie.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;
public partial class AlsalioPieChart {
   protected override void BuildRenderTree(RenderTreeBuilder __builder)
   {
      __builder.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioChart>(0);
      __builder.AddComponentParameter(1, "EnableDataDownload", EnableDataDownload);
      __builder.AddComponentParameter(2, "ChartType", global::BraroLio.Portal.Model.Enums.AlsalioChartType.Pie);
      // _config and _layout are rebuilt on each parameter update, so these reflect the latest
      // Title, file name and colours.
      __builder.AddComponentParameter(3, "Config", _config);
      // Data is passed as the library trace-list interface that AlsalioChart expects.
      __builder.AddComponentParameter(4, "Data", (global::System.Collections.Generic.IList<global::Plotly.Blazor.ITrace>)Data);
      __builder.AddComponentParameter(5, "Layout", _layout);
      __builder.AddComponentParameter(6, "MinHeight", MinHeight);
      __builder.AddComponentParameter(7, "Tooltip", ToolTip);
      __builder.AddComponentParameter(8, "ShowToolBar", ShowToolBar);

      __builder.CloseComponent();
   }
}
