/*
 * Renders a MudBlazor table header cell for rows of type T by building its render tree by hand.
 * When neither SortBy nor SortLabel is set, it emits a plain MudTh holding the title. Otherwise it
 * wraps the title in a MudTableSortLabel, whose sort attribute comes from GetSortTableAttributes.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioGridTh<T> : ComponentBase
{
    [Parameter] public string? ColumnTitle { get; set; }
    [Parameter] public string? SortLabel { get; set; }
    [Parameter] public Func<T, object>? SortBy { get; set; }


    /// <summary>
    /// Returns at most one sort key, and SortBy takes precedence: if both are set, only the
    /// function is passed.
    /// </summary>
    private Dictionary<string, object?> GetSortTableAttributes()
    {
        var result = new Dictionary<string, object?>();

        if (SortBy != null)
        {
            result.Add("SortBy", SortBy);
        }
        else if (!string.IsNullOrWhiteSpace(SortLabel))
        {
            result.Add("SortLabel", SortLabel);
        }

        return result;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A whitespace-only SortLabel passes this check, so it reaches the sortable branch with an
        // empty attribute set.
        if (string.IsNullOrEmpty(SortLabel) && SortBy == null)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", new RenderFragment(content =>
            {
                content.AddContent(2, ColumnTitle);
            }));
            builder.CloseComponent();
            return;
        }

        // Sequence numbers 3 to 8 are distinct from the plain branch's 0 to 2, so Blazor's diff
        // treats the two header shapes as different source positions.
        builder.OpenComponent<MudTh>(3);
        builder.AddAttribute(4, "ChildContent", new RenderFragment(header =>
        {
            header.OpenComponent<MudTableSortLabel<T>>(5);
            header.AddMultipleAttributes(6, GetSortTableAttributes()!);
            header.AddAttribute(7, "ChildContent", new RenderFragment(label =>
            {
                label.AddContent(8, ColumnTitle);
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
