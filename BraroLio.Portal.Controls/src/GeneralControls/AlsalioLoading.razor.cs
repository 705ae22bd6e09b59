/*
 * IsLoading picks the state, ChildContent shows afterwards, and a null LoadingContent means the
 * default progress bar.
 */
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioLoading : ComponentBase
{
    [Parameter] public bool IsLoading { get; set; }

    [Parameter] [EditorRequired] public required RenderFragment ChildContent { get; set; }

    public RenderFragment? LoadingContent { get; set; }
}
