/*
 * Wraps AlsalioSimpleGrid in a transparent, full-height MudPaper laid out with a MudGrid. When a
 * title is given, it sits above the table in its own full-width row. Headings and Rows pass
 * straight through, so the grid's cell-ordering rules apply unchanged. With the search box turned
 * off, _searchString stays empty and the grid's filter passes every row.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.Pages;

/// <summary>
/// Page wrapper that shows an optional large title above a dense AlsalioSimpleGrid with no search box
/// and no buttons.
/// </summary>
[Authorize]
public class AlsalioSimpleGridPage : ComponentBase
{
    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public List<string> Headings { get; set; }
    [Parameter]
    public List<List<string>> Rows { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddAttribute(1, "Class", "d-flex");
        builder.AddAttribute(2, "Elevation", 0);
        builder.AddAttribute(3, "Style", "height: 100%; background-color: transparent");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudGrid>(5);
            b.AddAttribute(6, "Class", "pa-5");
            b.AddAttribute(7, "ChildContent", (RenderFragment)(b2 =>
            {
                // AlsalioSimpleGrid skips only a null Title, but this check also skips an empty
                // string, so "" produces no heading row.
                if (!string.IsNullOrEmpty(Title))
                {
                    b2.OpenComponent<MudItem>(8);
                    b2.AddAttribute(9, "Class", "py-4");
                    // xs=12 spans all twelve grid columns from the smallest breakpoint up, so the
                    // title and the table stack as full-width rows.
                    b2.AddAttribute(10, "xs", 12);
                    b2.AddAttribute(11, "ChildContent", (RenderFragment)(b3 =>
                    {
                        b3.OpenComponent<MudText>(12);
                        b3.AddAttribute(13, "Typo", Typo.h3);
                        b3.AddAttribute(14, "ChildContent", (RenderFragment)(b4 =>
                        {
                            b4.AddContent(15, Title);
                        }));
                        b3.CloseComponent();
                    }));
                    b2.CloseComponent();
                }

                b2.OpenComponent<MudItem>(16);
                b2.AddAttribute(17, "xs", 12);
                b2.AddAttribute(18, "Class", "mb-5");
                b2.AddAttribute(19, "ChildContent", (RenderFragment)(b3 =>
                {
                    // Title is not forwarded, so the grid's own toolbar shows no heading and the
                    // h3 above is the only title. ButtonParameter is left null, so no buttons
                    // render.
                    b3.OpenComponent<AlsalioSimpleGrid>(20);
                    b3.AddAttribute(21, "Headings", Headings);
                    b3.AddAttribute(22, "Rows", Rows);
                    b3.AddAttribute(23, "Dense", true);
                    // NoSearch is a bool? parameter; a boxed bool sets it, as a boxed bool? is one.
                    b3.AddAttribute(24, "NoSearch", true);
                    b3.CloseComponent();
                }));
                b2.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
