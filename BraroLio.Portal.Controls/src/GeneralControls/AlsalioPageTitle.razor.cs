/*
 * Declares the header's inputs. Theme arrives by cascade and may be absent.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioPageTitle : ComponentBase
{
    [CascadingParameter] protected MudTheme? Theme { get; set; }

    [Parameter] public RenderFragment? TitleRightContent { get; set; }

    [Parameter] public RenderFragment? TitleMiddleContent { get; set; }

    [Parameter] public string? Title { get; set; } = string.Empty;
    [Parameter] public string? SubTitle { get; set; } = string.Empty;

    /// <summary>
    /// This defaults to true, so each header also sets the tab title unless a caller passes false.
    /// </summary>
    [Parameter] public bool ChangePageTitle { get; set; } = true;
}
