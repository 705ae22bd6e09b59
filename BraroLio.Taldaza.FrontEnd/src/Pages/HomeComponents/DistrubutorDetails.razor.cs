/*
 * Renders a "Participant" heading and a wrapping flex row with one 250px DistributorStatus card
 * for each entry in Model.DistributorDetails. An empty list leaves the container empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Taldaza.FrontEnd.Pages.HomeComponents;

public class DistrubutorDetails : ComponentBase
{
    [Parameter, EditorRequired] public HomeViewModel Model { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h3);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, "Participant")));
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", "DISPLAY: FLEX;     flex-wrap: wrap;     justify-content: flex-start;    gap: 19px;");
        // Every iteration reuses sequence numbers 6 to 9, which Blazor allows inside a loop. With
        // no key set, cards are matched to entries by position when the list changes.
        foreach (var distributor in Model.DistributorDetails)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "width:250px");
            builder.OpenComponent<DistributorStatus>(8);
            builder.AddComponentParameter(9, "Model", distributor);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
