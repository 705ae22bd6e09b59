/*
 * Displays string rows as a paged MudTable whose toolbar can hold a title, a search box and action
 * buttons. Each row is a List<string> rendered cell by cell in order, while Headings supplies the
 * header cells separately, so the two are matched only by position. Typing into the search box
 * stores the text in _searchString. On its next render the table calls Filter for each row,
 * testing the row's joined text against that string. Buttons come from ButtonParameter, and a
 * click calls that item's OnClickAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioSimpleGrid : ComponentBase
{

    /// <summary>
    /// The search text starts empty, so every row passes the filter until the user types.
    /// </summary>
    private string _searchString = string.Empty;

    [Parameter]
    public string Title { get; set; }
    [Parameter]
    public List<string> Headings { get; set; }
    [Parameter]
    public List<List<string>> Rows { get; set; }
    [Parameter]
    public List<AlsalioButtonParameter> ButtonParameter { get; set; }
    [Parameter]
    public bool Dense { get; set; }
    [Parameter]
    public bool? NoSearch { get; set; } = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<List<string>>>(0);
        builder.AddAttribute(1, "Items", Rows);
        builder.AddAttribute(2, "Dense", Dense);
        builder.AddAttribute(3, "Hover", true);
        builder.AddAttribute(4, "Bordered", false);
        builder.AddAttribute(5, "Striped", false);
        builder.AddAttribute(6, "Elevation", 0);
        builder.AddAttribute(7, "Breakpoint", Breakpoint.Sm);
        // The table invokes this delegate per row when it renders, so the filter always reads the
        // current _searchString.
        builder.AddAttribute(8, "Filter", new Func<List<string>, bool>(Filter));
        builder.AddAttribute(9, "Style", "min-height: 750px");
        builder.AddAttribute(10, "ToolBarContent", (RenderFragment)(b =>
        {
            // Only a null Title hides the heading; an empty string still renders an empty MudText.
            if (Title != null)
            {
                b.OpenComponent<MudText>(11);
                b.AddAttribute(12, "Typo", Typo.h6);
                b.AddAttribute(13, "ChildContent", (RenderFragment)(b2 =>
                {
                    b2.AddContent(14, Title);
                }));
                b.CloseComponent();
            }

            b.OpenComponent<MudSpacer>(15);
            b.CloseComponent();

            if (NoSearch == false)
            {
                b.OpenComponent<MudTextField<string>>(16);
                b.AddAttribute(17, "Placeholder", "Search");
                b.AddAttribute(18, "Adornment", Adornment.Start);
                b.AddAttribute(19, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                b.AddAttribute(20, "IconSize", Size.Medium);
                b.AddAttribute(21, "Class", "mt-0");
                b.AddAttribute(22, "Value", _searchString);
                // Updating _searchString through an EventCallback bound to this component triggers
                // a re-render, which reapplies Filter to every row.
                b.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                b.CloseComponent();
            }

            if (ButtonParameter != null)
            {
                // Sequence numbers are fixed per source position, so every button from this loop
                // shares 24 to 30, which is how Blazor expects loop output to be numbered.
                foreach (var item in ButtonParameter)
                {
                    b.OpenComponent<MudButton>(24);
                    b.AddAttribute(25, "Variant", Variant.Filled);
                    b.AddAttribute(26, "Color", Color.Primary);
                    // foreach gives item a fresh variable on each iteration, so each button's
                    // lambda keeps its own ButtonParameter entry.
                    b.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _ => OnClickAsync(item)));
                    b.AddAttribute(28, "Style", "text-transform: none; width:120px; margin-left: 50px");
                    b.AddAttribute(29, "ChildContent", (RenderFragment)(b2 =>
                    {
                        b2.AddContent(30, item?.ButtonText);
                    }));
                    b.CloseComponent();
                }
            }
        }));
        builder.AddAttribute(31, "HeaderContent", (RenderFragment)(b =>
        {
            if (Headings != null)
            {
                foreach (var heading in Headings)
                {
                    b.OpenComponent<MudTh>(32);
                    b.AddAttribute(33, "ChildContent", (RenderFragment)(b2 =>
                    {
                        b2.AddContent(34, heading);
                    }));
                    b.CloseComponent();
                }
            }
        }));
        builder.AddAttribute(35, "RowTemplate", (RenderFragment<List<string>>)(context => b =>
        {
            // Cells are written exactly as the row supplies them. A row shorter or longer than
            // Headings gets that many cells, with no padding or trimming.
            foreach (var rowItem in context)
            {
                b.OpenComponent<MudTd>(36);
                b.AddAttribute(37, "ChildContent", (RenderFragment)(b2 =>
                {
                    b2.AddContent(38, rowItem);
                }));
                b.CloseComponent();
            }
        }));
        builder.AddAttribute(39, "PagerContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudTablePager>(40);
            // Choosing int.MaxValue as the page size puts all rows on a single page.
            b.AddAttribute(41, "PageSizeOptions", new int[] { 10, 25, 50, 100, int.MaxValue });
            b.AddAttribute(42, "HorizontalAlignment", HorizontalAlignment.Left);
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private bool Filter(List<string> element) => FilterFunc(element, _searchString);

    /// <summary>
    /// Lowercases each cell, joins the cells with spaces, and tests whether the lowercased search
    /// is a substring, so a match can span cells. For example, the row ["Alice", "Admin"] becomes
    /// "alice admin", which matches the search "CE AD". A null, empty or whitespace-only search
    /// returns true for every row.
    /// </summary>
    private bool FilterFunc(List<string> elements, string searchString)
    {
        if (!string.IsNullOrWhiteSpace(searchString))
            return string.Join(" ", elements.Select(e => e.ToLower())).Contains(searchString.ToLower());
        return true;
    }

    /// <summary>
    /// A null OnClickAsync on the item makes the click do nothing.
    /// </summary>
    private void OnClickAsync(AlsalioButtonParameter item)
    {
        item.OnClickAsync?.Invoke();
    }

}
