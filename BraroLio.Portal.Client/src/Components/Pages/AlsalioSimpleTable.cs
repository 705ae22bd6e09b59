/*
 * Renders a heading line and a dense, bordered, striped MudSimpleTable built from plain thead and
 * tbody elements. Headings fill one header row. Rows is enumerated once per render, giving one tr
 * per inner sequence and one td per string in it. There is no paging, sorting or filtering, so
 * every row is drawn.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioSimpleTable : ComponentBase
{

    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public List<string> Headings { get; set; }
    [Parameter]
    public IEnumerable<IEnumerable<string>> Rows { get; set; } = null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The title is rendered even when Title is null or empty, which leaves an empty h6 line
        // above the table.
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", Typo.h6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(b =>
        {
            b.AddContent(3, Title);
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(4, "\r\n");

        builder.OpenComponent<MudSimpleTable>(5);
        builder.AddAttribute(6, "Dense", true);
        builder.AddAttribute(7, "Elevation", 0);
        builder.AddAttribute(8, "Bordered", true);
        builder.AddAttribute(9, "Hover", true);
        builder.AddAttribute(10, "FixedHeader", true);
        builder.AddAttribute(11, "Striped", true);
        // overflow-x: auto lets a wide table scroll sideways within its own box.
        builder.AddAttribute(12, "Style", "overflow-x: auto; border-width: 1px;");
        builder.AddAttribute(13, "ChildContent", (RenderFragment)(b =>
        {
            // The thead element is always emitted; when Headings is null it stays empty and no
            // header row appears.
            b.OpenElement(14, "thead");
            if (Headings != null)
            {
                b.OpenElement(15, "tr");
                foreach (var heading in Headings)
                {
                    b.OpenElement(16, "th");
                    b.AddContent(17, heading);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();

            b.AddMarkupContent(18, "\r\n    ");

            b.OpenElement(19, "tbody");
            // Rows may be any sequence, and each render walks it afresh. Nothing matches rows to
            // Headings, so rows of different lengths produce rows with different cell counts.
            if (Rows != null)
            {
                foreach (var row in Rows)
                {
                    b.OpenElement(20, "tr");
                    foreach (var cell in row)
                    {
                        b.OpenElement(21, "td");
                        b.AddContent(22, cell);
                        b.CloseElement();
                    }
                    b.CloseElement();
                }
            }
            b.CloseElement();
        }));
        builder.CloseComponent();
    }

}
