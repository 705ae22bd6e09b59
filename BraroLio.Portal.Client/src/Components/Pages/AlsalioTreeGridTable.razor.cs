/*
 * Renders a hierarchy of items as an expandable MudBlazor table, in which each expanded row holds
 * a nested copy of this component for that row's children. The first cell of every row is indented
 * by depth. It shows an expand button when the item has children, then a link that reports the
 * item's Name through HeaderClick. The caller's row template adds the remaining cells. Expansion
 * state lives on the items: the button flips ShowChild, and the child row renders the nested table
 * only while ShowChild is set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BraroLio.Portal.Client.ViewModel.General;
using MudBlazor;
using MudBlazor.Utilities;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioTreeGridTable<T>  : ComponentBase where T : IAlsalioTreeGridBase
{
    private const string ExpandIconMarkup =
        "<svg class=\"mud-icon-root mud-svg-icon mud-icon-size-small\" focusable=\"false\" viewBox=\"0 0 24 24\" aria-hidden=\"true\" b-44w87quwue><path d=\"M0 0h24v24H0z\" fill=\"none\" b-44w87quwue></path>\r\n                                <path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\" b-44w87quwue></path></svg>";

    /// <summary>
    /// Indents by 40px per level and adds 64px for items without children. For example, level 2
    /// with children gives padding-left 80px, and level 2 without children gives 144px.
    /// </summary>
    private string ExpandButtonStyle(int level, bool isHaveChild)
    {
        return new StyleBuilder()
            .AddStyle("padding-left", $"{((level * 40) + (isHaveChild ? 0 : 64))}px")
            .Build();
    }
    /// <summary>
    /// Looks the item up by both Id and Level and takes the first match, so First throws when Items
    /// holds none. It flips ShowChild and sets ClassName to "mud-transform-90" while expanded, or
    /// to empty when collapsed. The change is kept on the item object, so a child stays expanded
    /// after its parent is collapsed and expanded again.
    /// </summary>
    private void  ShowBtnPress(int id, int level)
    {
       var item =  Items.First(x => x.Id == id && x.Level == level);
       item.ShowChild = !item.ShowChild;
       item.ClassName = new CssBuilder().AddClass("mud-transform-90", item.ShowChild).Build();
    }

    /// <summary>
    /// Builds the nested table for an expanded row from context.Children. It forwards the column
    /// count, column group, row template and HeaderClick, so a click at any depth reaches the
    /// top-level callback. TreeGridTableHeaderContent is not forwarded, so nested tables render no
    /// header.
    /// </summary>
    private RenderFragment BuildTreeGridTable(T context)
    {
        return  builder =>
        {
            builder.OpenComponent<AlsalioTreeGridTable<T>>(0);
            builder.AddAttribute(1, "Items", context.Children);
            builder.AddAttribute(2, "NumberOfColumns", NumberOfColumns);
            builder.AddAttribute(3, "TreeGridTableColGroup", TreeGridTableColGroup );
            builder.AddAttribute(4, "TreeGridTableRowTemplate", TreeGridTableRowTemplate );
            builder.AddAttribute(5, "HeaderClick", HeaderClick);
 

            builder.CloseComponent();
        };
    }

    private async Task HeaderClickAsync(string accountNumber)
    {
        await HeaderClick.InvokeAsync(accountNumber);
    }

    /// <summary>
    /// Sequence numbers in these fragments are fixed literals for each call site, because the
    /// renderer uses them to match frames between renders. Keep them constant when editing.
    /// </summary>
    private RenderFragment BuildRowTemplate(T context)
    {
        return builder =>
        {
            builder.OpenComponent<MudTd>(13);
            builder.AddComponentParameter(14, "DataLabel", "");
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenElement(16, "span");
                cell.AddAttribute(17, "style", ExpandButtonStyle(context.Level, context.IsHasChild));
                cell.AddAttribute(18, "b-44w87quwue");
                if (context.IsHasChild)
                {
                    cell.OpenComponent<MudButton>(19);
                    cell.AddComponentParameter(20, "class", context.ClassName);
                    cell.AddComponentParameter(21, "Variant", Variant.Text);
                    cell.AddComponentParameter(22, "Size", Size.Small);
                    // The callback is bound to this component, so after ShowBtnPress runs the
                    // component re-renders and BuildChildRowContent sees the new ShowChild value.
                    cell.AddComponentParameter(23, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowBtnPress(context.Id, context.Level)));
                    cell.AddComponentParameter(24, "Style", "padding: 0");
                    cell.AddAttribute(25, "ChildContent", (RenderFragment)(icon =>
                    {
                        icon.AddMarkupContent(26, ExpandIconMarkup);
                    }));
                    cell.CloseComponent();
                }
                cell.OpenComponent<MudLink>(27);
                cell.AddComponentParameter(28, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => HeaderClickAsync(context.Name)));
                cell.AddAttribute(29, "ChildContent", (RenderFragment)(link =>
                {
                    // Falls back to Name when DisplayName is null, empty or whitespace.
                    // HeaderClick always receives Name.
                    link.AddContent(30, string.IsNullOrWhiteSpace(context.DisplayName) ? context.Name : context.DisplayName);
                }));
                cell.CloseComponent();
                cell.CloseElement();
            }));
            builder.CloseComponent();
            // Any further cells come from the caller's template, which receives the same item.
            if (TreeGridTableRowTemplate != null)
            {
                builder.AddContent(31, TreeGridTableRowTemplate(context));
            }
        };
    }

    private RenderFragment BuildChildRowContent(T context)
    {
        return builder =>
        {
            // Both flags are required, so ShowChild set on an item without children renders
            // nothing.
            if (context.ShowChild && context.IsHasChild)
            {
                builder.OpenComponent<MudTr>(33);
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(row =>
                {
                    row.OpenElement(35, "td");
                    // A single cell spanning NumberOfColumns columns holds the nested table so
                    // that it stretches across the whole row.
                    row.AddAttribute(36, "colspan", NumberOfColumns);
                    row.AddAttribute(37, "b-44w87quwue");
                    row.OpenComponent<MudCard>(38);
                    row.AddComponentParameter(39, "Elevation", 0);
                    row.AddAttribute(40, "ChildContent", (RenderFragment)(card =>
                    {
                        card.OpenComponent<MudCardContent>(41);
                        card.AddComponentParameter(42, "Class", "pa-0");
                        card.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
                        {
                            content.AddContent(44, BuildTreeGridTable(context));
                        }));
                        card.CloseComponent();
                    }));
                    row.CloseComponent();
                    row.CloseElement();
                }));
                builder.CloseComponent();
            }
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "b-44w87quwue");
        __builder.OpenComponent<MudTable<T>>(2);
        __builder.AddComponentParameter(3, "Elevation", 0);
        __builder.AddComponentParameter(4, "Items", Items);
        __builder.AddComponentParameter(5, "Hover", true);
        __builder.AddComponentParameter(6, "Breakpoint", Breakpoint.Sm);
        __builder.AddComponentParameter(7, "Class", "alsalio-tree-grid");
        __builder.AddAttribute(8, "ColGroup", (RenderFragment)(__builder2 =>
        {
            if (TreeGridTableColGroup != null)
            {
                __builder2.AddContent(9, TreeGridTableColGroup);
            }
        }));
        __builder.AddAttribute(10, "HeaderContent", (RenderFragment)(__builder2 =>
        {
            if (TreeGridTableHeaderContent != null)
            {
                __builder2.AddContent(11, TreeGridTableHeaderContent);
            }
        }));
        __builder.AddAttribute(12, "RowTemplate", (RenderFragment<T>)BuildRowTemplate);
        __builder.AddAttribute(32, "ChildRowContent", (RenderFragment<T>)BuildChildRowContent);
        __builder.CloseComponent();
        __builder.CloseElement();
    }
    
    /// <summary>
    /// Defaults to an empty list, so the table renders no rows when no items are passed.
    /// </summary>
    [Parameter] public IEnumerable<T> Items { get; set; } = new List<T>();

    [Parameter] public int NumberOfColumns { get; set; }
    [Parameter] public EventCallback<string> HeaderClick { get; set; }

    [Parameter] public RenderFragment? TreeGridTableColGroup { get; set; }
    [Parameter] public RenderFragment? TreeGridTableHeaderContent { get; set; }
    [Parameter] public RenderFragment<T>? TreeGridTableRowTemplate { get; set; }
}
