/*
 * Declares the parameters of an expansion panel component: two expansion flags, an icon toggle,
 * three content fragments for icon, body and actions, and a list of sizes.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using static MudBlazor.Defaults;

namespace BraroLio.Portal.Client.Components.UI;

public partial class AlsalioExpansionPanel : ComponentBase
{
    [Parameter] public bool IsInitiallyExpanded { get; set; } = false;

    [Parameter] public bool IsExpanded { get; set; } = false;

    [Parameter] public bool HideIcon { get; set; } = false;

    [Parameter] public RenderFragment IconContent { get; set; }

    [Parameter] public RenderFragment BodyContent { get; set; }

    [Parameter] public RenderFragment ActionContent { get; set; }

    /// <summary>
    /// Each instance starts with its own three-entry list, 2, 7 and 3, which sum to 12, unless the
    /// parent passes a different list.
    /// </summary>
    [Parameter] public List<int> ContentSize { get; set; } = [2, 7, 3];
}
