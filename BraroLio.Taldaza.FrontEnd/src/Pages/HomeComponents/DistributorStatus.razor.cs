/*
 * Renders one distributor as a fixed-width card wrapped in a link to the model's Url. The card
 * header holds an avatar, the distributor name and an Overdue chip that appears only when the
 * model has days in due. The body is a three-row table of next due date, due amount and disputed
 * amount. Each part is built by a separate method passed as a RenderFragment, so each one numbers
 * its sequence from 0 independently. Model must be set before rendering, since its default is
 * null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Taldaza.FrontEnd.Pages.HomeComponents;

public class DistributorStatus : ComponentBase
{
    /// <summary>
    /// Added with no value to the table, to every row and to every cell, so that style rules keyed
    /// on this attribute reach them.
    /// </summary>
    private const string ScopeAttribute = "b-3f54l57slp";

    [Parameter, EditorRequired] public HomeViewModel.DistributorInfo Model { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudLink>(0);
        builder.AddComponentParameter(1, "Href", Model.Url);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildCard);
        builder.CloseComponent();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "blue-grey lighten-4");
        builder.AddComponentParameter(2, "Style", "width:250px; min-width:250px;  ");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(0);
            card.AddComponentParameter(1, "Class", "mb-0 pb-0");
            card.AddAttribute(2, "CardHeaderAvatar", (RenderFragment)BuildAvatar);
            card.AddAttribute(3, "CardHeaderContent", (RenderFragment)BuildHeaderContent);
            card.AddAttribute(4, "CardHeaderActions", (RenderFragment)BuildHeaderActions);
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(5);
            card.AddAttribute(6, "ChildContent", (RenderFragment)BuildDetailsTable);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildAvatar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAvatar>(0);
        // The avatar and the overdue chip take the same color from AvatarColor, so they always
        // match.
        builder.AddComponentParameter(1, "Color", Model.AvatarColor());
        builder.AddComponentParameter(2, "Size", Size.Medium);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(4, Model.AvatarText)));
        builder.CloseComponent();
    }

    private void BuildHeaderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, Model.DistributorName)));
        builder.CloseComponent();
    }

    private void BuildHeaderActions(RenderTreeBuilder builder)
    {
        // With zero or negative days, nothing is added and the header actions slot stays empty.
        if (Model.NumberOfDaysInDue > 0)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Color", Model.AvatarColor());
            builder.AddComponentParameter(3, "Size", Size.Small);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, "Overdue")));
            builder.CloseComponent();
        }
    }

    private void BuildDetailsTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "table");
        builder.AddAttribute(1, "class", "caseCard");
        builder.AddAttribute(2, ScopeAttribute);
        // The conditional is typed as object, the parameter type; a missing date shows the text
        // N/A, and a present date is rendered through its default string form.
        AddDetailRow(builder, 3, "Next Invoice Due :", Model.NextDueDate.HasValue ? Model.NextDueDate : "N/A");
        AddDetailRow(builder, 4, "Due Amount :", Model.DueAmountText);
        AddDetailRow(builder, 5, "Disputed Amount :", Model.DisputedText);
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives each call its own sequence scope, so the inner numbers 0 to 7 can repeat
    /// across the three calls. Only the outer numbers 3, 4 and 5 have to differ. Each row, header
    /// and cell carries the scope attribute.
    /// </summary>
    private static void AddDetailRow(RenderTreeBuilder builder, int sequence, string header, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, ScopeAttribute);
        builder.OpenElement(2, "th");
        builder.AddAttribute(3, ScopeAttribute);
        builder.AddContent(4, header);
        builder.CloseElement();
        builder.OpenElement(5, "td");
        builder.AddAttribute(6, ScopeAttribute);
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
