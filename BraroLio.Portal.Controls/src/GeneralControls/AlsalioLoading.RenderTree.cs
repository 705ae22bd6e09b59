/*
 * Chooses one of three outputs. It shows ChildContent when IsLoading is false; otherwise it shows
 * LoadingContent if set, or an indeterminate primary progress bar if not.
 */
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioLoading {
    protected override void BuildRenderTree(RenderTreeBuilder __builder) {
        if (IsLoading)
        {
            if (LoadingContent == null)
            {
                __builder.OpenComponent<MudProgressLinear>(0);
                __builder.AddComponentParameter(1, "Color", global::MudBlazor.Color.Primary);
                __builder.AddComponentParameter(2, "Indeterminate", true);
                __builder.CloseComponent();
            }
            else
            {
                __builder.AddContent(3, LoadingContent);
            }
        }
        else
        {
            __builder.AddContent(4, ChildContent);
        }
    }
}
