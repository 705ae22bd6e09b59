using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioPage : ComponentBase
{
    [Parameter] public RenderFragment? HeaderContent { get; set; }

    [Parameter] public RenderFragment? ChildContent { get; set; }

    [Parameter] public RenderFragment? TitleRightContent { get; set; }

    /// <summary>
    /// Null leaves the content paper without a minimum height.
    /// </summary>
    [Parameter] public string? MinHeight { get; set; }

    /// <summary>
    /// Passed on to AlsalioPageTitle, which renders no header at all when it is empty.
    /// </summary>
    [Parameter] [EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter] public string SubTitle { get; set; } = string.Empty;
}
