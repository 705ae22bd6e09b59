/*
 * Groups a Plotly chart's Config, Layout and trace list into one record.
 */
using Plotly.Blazor;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor.LayoutLib.XAxisLib;
using System.Collections.Generic;

namespace BraroLio.Portal.Controls.Helpers
{
    public record PlotlyChartConfiguration(Config Config, Layout Layout, IList<ITrace> Data);
}
