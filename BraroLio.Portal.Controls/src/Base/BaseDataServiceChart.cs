/*
 * Base Blazor component that chart components can inherit to receive a chart type, the data to
 * plot and an optional CSS class.
 */
using BraroLio.Portal.Controls.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.Base;

public class BaseDataServiceChart : Microsoft.AspNetCore.Components.ComponentBase
{
    /// <summary>
    /// EditorRequired only makes the Razor compiler warn when a parameter is omitted; nothing
    /// checks it at runtime.
    /// </summary>
    [Microsoft.AspNetCore.Components.Parameter, Microsoft.AspNetCore.Components.EditorRequired] public ChartType ChartType { get; set; }

    [Microsoft.AspNetCore.Components.Parameter, Microsoft.AspNetCore.Components.EditorRequired] public DataResult DataResult { get; set; }
    [Microsoft.AspNetCore.Components.Parameter] public string CssClass { get; set; }
}
