/*
 * Renders a dense comparison table from code: a header row of Description, AEMO, Billed,
 * Difference and Percentage, then one body row per entry in Rows, ordered by SortOrder. Amounts
 * are right-aligned and formatted with two decimals and group separators; the percentage text
 * comes ready-made from the row with a percent sign appended.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using static BraroLio.Settlements.FrontEnd.Pages.Case.CaseViewModel;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public class CaseCompareTable 
    : ComponentBase
{
    private const string HeaderNumberStyle = "font-weight:bold;text-align:right; padding-right:5px;";
    private const string CellNumberStyle = "text-align:right; padding-right:5px;";

    [Parameter]
    [EditorRequired]
    public List<CaseCompareTableRow> Rows { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSimpleTable>(0);
        builder.AddComponentParameter(1, "Dense", true);
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(tableBuilder =>
        {
            tableBuilder.OpenElement(4, "thead");
            tableBuilder.OpenElement(5, "tr");
            tableBuilder.OpenElement(6, "th");
            tableBuilder.AddAttribute(7, "style", "font-weight:bold");
            tableBuilder.AddContent(8, "Description");
            tableBuilder.CloseElement();
            AddCell(tableBuilder, 9, "th", HeaderNumberStyle, "AEMO");
            AddCell(tableBuilder, 10, "th", HeaderNumberStyle, "Billed");
            AddCell(tableBuilder, 11, "th", HeaderNumberStyle, "Difference");
            AddCell(tableBuilder, 12, "th", HeaderNumberStyle, "Percentage");
            tableBuilder.CloseElement();
            tableBuilder.CloseElement();

            tableBuilder.OpenElement(13, "tbody");
            // Every row reuses the same sequence numbers, which lets Blazor's diff match rows by
            // position; OrderBy is stable, so rows with equal SortOrder keep their list order.
            foreach (var row in Rows.OrderBy(x => x.SortOrder))
            {
                tableBuilder.OpenElement(14, "tr");
                AddCell(tableBuilder, 15, "td", "font-weight:bold", row.Description);
                // Formatting follows the current culture; for example 1234567.891 prints as
                // 1,234,567.89 under an English culture.
                AddCell(tableBuilder, 16, "td", CellNumberStyle, row.Aemo.ToString("#,##0.00"));
                AddCell(tableBuilder, 17, "td", CellNumberStyle, row.Billed.ToString("#,##0.00"));
                AddCell(tableBuilder, 18, "td", CellNumberStyle, row.Difference.ToString("#,##0.00"));
                AddCell(tableBuilder, 19, "td", CellNumberStyle, row.PercentageText + "%");
                tableBuilder.CloseElement();
            }
            tableBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each cell gets its own region, so its inner sequence numbers 0 to 2 are scoped to that
    /// region and do not clash with the caller's numbers or with other cells.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, string element, string style, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, element);
        builder.AddAttribute(1, "style", style);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
