/*
 * Describes one filter control in a grid filter bar. It covers layout (width, line break, leading
 * space, style), a label and filter kind, and a list of choices. It can also carry custom content
 * and callbacks for value changes and text search.
 */
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;

namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioGridFilterItem
{
    public int Width { get; set; } = 3;
    public string Label { get; set; } = string.Empty;
    public AlsalioGridFilterType FilterType { get; set; }
    public List<string> DataList { get; set; } = [];
    public Func<string, Task>? ValuesChanged { get; set; }
    public bool BreakLine { get; set; }
    public int SpaceAhead { get; set; }
    public string GridStyle { get; set; } = string.Empty;
    /// <summary>
    /// Slot for a reference to an AlsalioGridFilter component instance.
    /// </summary>
    public AlsalioGridFilter? Ref { get; set; }
    public RenderFragment? CustomTemplate { get; set; }
    public Func<string?, Task<IEnumerable<string>>>? SearchMethod { get; set; }

}
