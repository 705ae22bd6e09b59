/*
 * Renders a search row above a scrollable list of PanelListItem entries. Typed text goes to
 * SearchTextChanged, which narrows _items, and the re-render that follows rebuilds the list from
 * that narrowed set. The optional round button raises OnButtonClick. Below the row, a div of the
 * given Height shows a skeleton while Items is null. Otherwise it shows a MudList whose selection
 * goes through SelectedValueChanged, and _selectedItem is fed back as the selected value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioLeftPanelListView2
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudStack>(0);
        __builder.AddComponentParameter(1, "Row", true);
        __builder.AddComponentParameter(2, "AlignItems", global::MudBlazor.AlignItems.Center);
        __builder.AddComponentParameter(3, "Justify", global::MudBlazor.Justify.SpaceBetween);
        // The stack is a row with space-between, so the search field sits at the left edge and,
        // when shown, the button sits at the right.
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudTextField<string>>(5);
            __builder2.AddComponentParameter(6, "Adornment", global::MudBlazor.Adornment.Start);
            __builder2.AddComponentParameter(7, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
            __builder2.AddComponentParameter(8, "Value", _searchText);
            // With a 50 ms debounce, ValueChanged fires once typing pauses for that long. A quick
            // burst such as "abc" therefore runs one filter pass rather than three.
            __builder2.AddComponentParameter(9, "DebounceInterval", 50d);
            __builder2.AddComponentParameter(10, "InputMode", global::MudBlazor.InputMode.search);
            // Text is bound to _searchTextInternal, the last text passed to SearchTextChanged, so
            // the active filter stays in the box across re-renders.
            __builder2.AddComponentParameter(11, "Text", _searchTextInternal);
            // Because the callback is created with this component as receiver, the component
            // re-renders after SearchTextChanged returns, and that re-render is what shows the
            // filtered _items.
            __builder2.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, SearchTextChanged));
            __builder2.AddComponentParameter(13, "Variant", global::MudBlazor.Variant.Outlined);
            __builder2.AddComponentParameter(14, "Class", "pa-2");
            __builder2.AddComponentParameter(15, "Margin", global::MudBlazor.Margin.Dense);
            __builder2.CloseComponent();
            // With ShowButton false, the row holds only the text field.
            if (ShowButton)
            {
                __builder2.OpenComponent<MudFab>(16);
                __builder2.AddComponentParameter(17, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                __builder2.AddComponentParameter(18, "Color", global::MudBlazor.Color.Primary);
                __builder2.AddComponentParameter(19, "Size", global::MudBlazor.Size.Medium);
                __builder2.AddComponentParameter(20, "title", "Add Invitation");
                __builder2.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnButtonClick));
                __builder2.CloseComponent();
            }
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(22, "\r\n\r\n");
        __builder.OpenElement(23, "div");
        // Height is concatenated as given, so it must include a CSS unit: "600px" yields
        // "height:600px;". overflow-y:scroll keeps a scrollbar even when the list fits.
        __builder.AddAttribute(24, "style", "height:" + Height + ";overflow-y:scroll; border: 1px grey solid");

        // Loading is Items == null, so an empty but non-null Items list renders an empty MudList,
        // not the skeleton.
        if (Loading)
        {
            __builder.OpenComponent<AlsalioSkeleton>(25);
            __builder.AddComponentParameter(26, "List", true);
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<MudList<PanelListItem>>(27);
            __builder.AddComponentParameter(28, "ReadOnly", false);
            // SelectedValue is matched against the item objects below, so highlighting depends on
            // _selectedItem being one of the same instances.
            __builder.AddComponentParameter(29, "SelectedValue", _selectedItem);
            // The lambda adapts the typed callback to SelectedValueChanged(object). That method
            // ignores a report of the instance already held.
            __builder.AddComponentParameter(30, "SelectedValueChanged", EventCallback.Factory.Create<PanelListItem>(this, item => SelectedValueChanged(item)));
            __builder.AddComponentParameter(31, "Dense", true);
            __builder.AddAttribute(32, "ChildContent", (RenderFragment)(__builder2 =>
            {
                // The loop walks _items, the filtered view, rather than Items, so only matching
                // entries are listed. Each item object itself is the list value.
                foreach (var item in _items)
                {
                    __builder2.OpenComponent<MudListItem<PanelListItem>>(33);
                    __builder2.AddComponentParameter(34, "Value", item);
                    __builder2.AddComponentParameter(35, "Dense", true);
                    // The avatar is built per item from its AvatarIcon and AvatarClass.
                    __builder2.AddComponentParameter(36, "AvatarContent", ListItemAvatar.Render(item.AvatarIcon, item.AvatarClass));
                    __builder2.AddComponentParameter(38, "Class", item.ItemClass);
                    __builder2.AddComponentParameter(39, "IconSize", global::MudBlazor.Size.Large);
                    __builder2.AddComponentParameter(40, "IconColor", item.AvatarColor);
                    __builder2.AddAttribute(41, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenComponent<MudStack>(42);
                        __builder3.AddComponentParameter(43, "Spacing", 0);
                        __builder3.AddAttribute(44, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            // The title is shown in subtitle2 above the SubText in body2, stacked
                            // with no spacing.
                            __builder4.OpenComponent<MudText>(45);
                            __builder4.AddComponentParameter(46, "Typo", global::MudBlazor.Typo.subtitle2);
                            __builder4.AddAttribute(47, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(48, item.Title);
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(49, "\r\n                                ");
                            __builder4.OpenComponent<MudText>(50);
                            __builder4.AddComponentParameter(51, "Typo", global::MudBlazor.Typo.body2);
                            __builder4.AddAttribute(52, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(53, item.SubText);
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }
            }));
            __builder.CloseComponent();
        }

        __builder.CloseElement();
    }
}
