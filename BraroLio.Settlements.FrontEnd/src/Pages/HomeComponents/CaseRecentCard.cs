/*
 * Renders a clickable case summary card by hand-building the render tree rather than from Razor
 * markup. BuildRenderTree wraps the card in a MudLink pointing at Model.Url. The card's child
 * content calls RenderHeader and then RenderContent. The header holds an avatar and a "Week …
 * status" title, and the content is a six-row table. Every value comes from the shared Model
 * parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

public partial class CaseRecentCard
{
    /// <summary>
    /// Formats as abbreviated weekday, two-digit day, abbreviated month name and four-digit year,
    /// with names taken from the current culture.
    /// </summary>
    private const string DateFormat = "ddd dd/MMM/yyyy";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudLink>(0);
        builder.AddComponentParameter(1, "Href", Model.Url);
        // The method group becomes a RenderFragment delegate that MudLink invokes when it renders
        // its child content, so the whole card sits inside the link.
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderCard);
        builder.CloseComponent();
    }

    private void RenderCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, "Class", "blue-grey lighten-4");
        builder.AddComponentParameter(2, "Style", "width:250px; min-width:250px;  ");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            // Header and content write into the same cardBuilder scope, which is why they use
            // separate sequence ranges (10–13 and 20–21) instead of both starting at 0.
            RenderHeader(cardBuilder);
            RenderContent(cardBuilder);
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardHeader>(10);
        builder.AddComponentParameter(11, "Class", "mb-0 pb-0");
        builder.AddComponentParameter(12, "CardHeaderAvatar", (RenderFragment)RenderAvatar);
        builder.AddComponentParameter(13, "CardHeaderContent", (RenderFragment)RenderTitle);
        builder.CloseComponent();
    }

    private void RenderAvatar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAvatar>(0);
        builder.AddComponentParameter(1, "Color", Model.AvatarColor());
        builder.AddComponentParameter(2, "Size", Size.Medium);
        builder.AddComponentParameter(3, "Class", Model.AvatarClass());
        builder.AddComponentParameter(4, "Style", Model.AvatarCss());
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(avatarBuilder =>
        {
            avatarBuilder.AddContent(0, Model.AvatarText);
        }));
        builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h6);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(0, "Week ");
            textBuilder.AddContent(1, Model.WeekNo);
            textBuilder.AddContent(2, " ");
            textBuilder.AddContent(3, Model.Status);
        }));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(20);
        builder.AddComponentParameter(21, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(0, "table");
            contentBuilder.AddAttribute(1, "class", "caseCard");
            // Each row consumes four consecutive sequence numbers (n to n+3), so starting rows 10
            // apart keeps them distinct; for example, the "To:" row uses 20 to 23.
            RenderRow(contentBuilder, 10, "From:", Model.FromDate.ToString(DateFormat));
            RenderRow(contentBuilder, 20, "To:", Model.ToDate.ToString(DateFormat));
            RenderRow(contentBuilder, 30, "Case:", Model.SettlementCase);
            RenderRow(contentBuilder, 40, "MWh:", Model.MWhText);
            RenderRow(contentBuilder, 50, "Dollars:", Model.DollarsText);
            RenderRow(contentBuilder, 60, "Diff MWh:", Model.DiffMWhText);
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private static void RenderRow(RenderTreeBuilder builder, int sequence, string label, object? value)
    {
        builder.OpenElement(sequence, "tr");
        // The label is inserted as raw markup inside the th element, whereas the value below goes
        // through AddContent and is rendered as text.
        builder.AddMarkupContent(sequence + 1, $"<th>{label}</th>");
        builder.OpenElement(sequence + 2, "td");
        builder.AddContent(sequence + 3, value);
        builder.CloseElement();
        builder.CloseElement();
    }
}
