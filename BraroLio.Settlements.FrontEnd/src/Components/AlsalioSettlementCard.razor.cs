/*
 * Blazor component code-behind, only for an authorized user, taking child content and required
 * text.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Settlements.FrontEnd.Components;

[Authorize]
public partial class AlsalioSettlementCard
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter] [EditorRequired] public string Text { get; set; } = "";
}
