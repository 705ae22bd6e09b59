/*
 * Renders the contract trades tab as a MudGrid justified to FlexStart whose child content is a
 * single empty MudItem, shown only to authenticated users.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts.Tabs;

[Authorize]
public class ContractTrades : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudBlazor.MudGrid>(0);
        __builder.AddComponentParameter(1, "Justify", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Justify>(global::MudBlazor.Justify.FlexStart));
        // The grid's content is passed as a ChildContent render fragment, and the sequence numbers
        // 0 to 3 identify each frame for render diffing.
        __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<MudBlazor.MudItem>(3);
            __builder2.CloseComponent();
        }
        ));
        __builder.CloseComponent();
    }
}
