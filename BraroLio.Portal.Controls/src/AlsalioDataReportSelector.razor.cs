/*
 * Renders a card picker for data reports, grouped by category, beside a right-anchored drawer that
 * shows the chosen report's content. OnParametersSet groups Items into _categories. On its first
 * run with a dataSelected query value, it also picks the matching item and opens the drawer.
 * BuildRenderTree nests the drawer and the side bar inside a fixed-height paper. The card grid,
 * side bar and drawer all read _drawerOpen and _itemSelected, so when OnCardClicked changes them
 * the layout reflows on the next render. A card click also writes the item's code back into the
 * URL, and an item with its own click delegate bypasses all of this.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;
using System.Web;

namespace BraroLio.Portal.Controls
{
    public class AlsalioDataReportSelector : AlsalioControlComponentBase
    {
        /// <summary>
        /// Stylesheet added as raw markup after the paper on every render; its class names are the
        /// ones set on the side bar, category blocks and cards below.
        /// </summary>
        private const string SelectorStyles = @"<style>
    .report-selector-category-container {
        margin: 20px 0;
    }

    .report-selector-card {
        position: relative;
        background-color: var(--mud-palette-background-grey);
        padding: 12px;
        cursor: pointer;
        height: 140px;
        overflow: hidden;
    }

        .report-selector-card:hover {
            box-shadow: var(--mud-elevation-1);
        }

    .report-selector-content-container {
        height: 100%;
        width: 100%;
    }

    .report-selector-title {
        display: flex;
        margin-bottom: 8px
    }

    .report-selector-title-icon {
        color: var(--mud-palette-text-secondary);
        margin-right: 10px
    }

    .report-selector-info-container {
        display: flex;
        justify-content: space-between
    }

    .report-selector-lottie-container {
        width: 100px;
        height: 100px;
        position: relative;
    }

    .report-selector-side-bar {
        height: 100%;
        overflow-y: scroll;
        overflow-x: hidden;
        padding-right: 12px
    }
</style>";

        /// <summary>
        /// SVG path markup passed as the Icon of the drawer's close button.
        /// </summary>
        private const string MenuIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h18v-2H3v2zm0-5h18v-2H3v2zm0-7v2h18V6H3z\"/>";

        [Inject] 
        protected NavigationManager NavManager { get; set; }

        /// <summary>
        /// The same list feeds both the category grouping and the lookup of the query-selected item
        /// by Code.
        /// </summary>
        [EditorRequired]
        [Parameter]
        public required List<DataReportInfo> Items { get; set; } = new ();

        /// <summary>
        /// Uses the same dataSelected key that OnCardClicked writes into the URL, so a link to the
        /// page can preselect a report.
        /// </summary>
        [Parameter] 
        [SupplyParameterFromQuery(Name = "dataSelected")] 
        public string DataSelected { get; set; }

        [Parameter]
        public RenderFragment PageContent { get; set; }

        /// <summary>
        /// Items grouped by Category and rebuilt on every parameter set; empty until
        /// OnParametersSet first runs with non-null Items.
        /// </summary>
        private List<DataSelectorCategory> _categories = new ();
        /// <summary>
        /// Report whose title and content show in the drawer; null gives the fallback header text
        /// and no drawer body.
        /// </summary>
        private DataReportInfo _itemSelected;
        /// <summary>
        /// Drives the layout. When true, the drawer takes 80% of the width, the side bar narrows to
        /// 20% (at least 262px) and each card takes a full row.
        /// </summary>
        private bool _drawerOpen;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            // Fixed 80vh height with hidden overflow, so the drawer and side bar scroll inside
            // this box instead of growing the page.
            builder.AddComponentParameter(1, "Style", "overflow:hidden; position:relative; height: 80vh");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudDrawerContainer>(4);
                paperBuilder.AddComponentParameter(5, "Class", "mud-height-full");
                paperBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(containerBuilder =>
                {
                    BuildDrawer(containerBuilder);
                    BuildSideBar(containerBuilder);
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            // Sequence numbers are literal per source position, as Blazor's diffing expects, so
            // keep them constant when editing; this one sits after the paper at the top level.
            builder.AddMarkupContent(100, SelectorStyles);
        }

        private void BuildDrawer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDrawer>(7);
            // Together with the side bar's 20% width, this fills the container row when the drawer
            // is open.
            builder.AddComponentParameter(8, "Width", "80%");
            builder.AddComponentParameter(9, "Fixed", false);
            builder.AddComponentParameter(10, "Anchor", Anchor.Right);
            builder.AddComponentParameter(11, "Elevation", 0);
            // Persistent variant with Open bound to _drawerOpen, so the drawer is shown and hidden only
            // through this flag. OpenChanged keeps the flag in step when MudDrawer changes its own
            // state.
            builder.AddComponentParameter(12, "Variant", DrawerVariant.Persistent);
            builder.AddComponentParameter(13, "Open", _drawerOpen);
            builder.AddComponentParameter(14, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => { _drawerOpen = value; }));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(drawerBuilder =>
            {
                drawerBuilder.OpenComponent<MudPaper>(16);
                drawerBuilder.AddComponentParameter(17, "Class", "scroll-bar");
                drawerBuilder.AddComponentParameter(18, "Style", "height: 80vh; padding: 12px; overflow: scroll");
                drawerBuilder.AddAttribute(19, "ChildContent", (RenderFragment)BuildDrawerContent);
                drawerBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildDrawerContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "style", "display: flex; justify-content: space-between");

            builder.OpenComponent<AlsalioText>(22);
            builder.AddComponentParameter(23, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddComponentParameter(24, "Style", "margin-bottom: 20px; margin-top: 12px");
            builder.AddComponentParameter(25, "Typo", Typo.subtitle1);
            builder.AddComponentParameter(26, "FontWeight", TextFontWeight.Bold);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(28, _itemSelected != null ? _itemSelected.Title : "Data selected")));
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(30);
            builder.AddComponentParameter(31, "Style", "padding: 0 16px");
            builder.AddComponentParameter(32, "Icon", MenuIcon);
            // Closing only clears _drawerOpen and keeps _itemSelected. The EventCallback bound to
            // this component re-renders it, so the side bar returns to full width.
            builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDrawer));
            builder.CloseComponent();

            builder.CloseElement();

            // The drawer body is the selected item's PageContent fragment; with no selection only
            // the header row renders.
            if (_itemSelected?.PageContent != null)
            {
                builder.AddContent(34, _itemSelected?.PageContent);
            }
        }

        private void BuildSideBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "scroll-bar report-selector-side-bar");
            // 20% with a 262px floor beside the open drawer, full width otherwise.
            builder.AddAttribute(38, "Style", _drawerOpen ? "width:20%; min-width:262px" : "width:100%;");
            builder.OpenComponent<MudGrid>(39);
            builder.AddAttribute(40, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(41);
                gridBuilder.AddComponentParameter(42, "xs", 12);
                gridBuilder.AddAttribute(43, "ChildContent", (RenderFragment)BuildCategories);
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildCategories(RenderTreeBuilder builder)
        {
            // Each category yields a bold heading block followed by its own card grid. Categories
            // appear in the order GroupBy first meets each Category in Items, and each iteration
            // reuses the same sequence numbers.
            foreach (var category in _categories)
            {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "report-selector-category-container");
                builder.OpenComponent<AlsalioText>(46);
                builder.AddComponentParameter(47, "Typo", Typo.subtitle1);
                builder.AddComponentParameter(48, "FontWeight", TextFontWeight.Bold);
                builder.AddComponentParameter(49, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                builder.AddAttribute(50, "ChildContent", (RenderFragment)(categoryBuilder =>
                    categoryBuilder.AddContent(51, category.Category)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<MudGrid>(53);
                builder.AddAttribute(54, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    foreach (var item in category.Items)
                    {
                        BuildCard(itemsBuilder, item);
                    }
                }));
                builder.CloseComponent();
            }
        }

        private void BuildCard(RenderTreeBuilder builder, DataReportInfo item)
        {
            builder.OpenComponent<MudItem>(55);
            builder.AddComponentParameter(56, "xs", 12);
            // Column spans out of 12. With the drawer closed, a row holds 1 card on xs, 2 on sm, 3
            // on md, 4 on lg and 6 on xl. With it open, every card spans the narrow side bar.
            builder.AddComponentParameter(57, "sm", _drawerOpen ? 12 : 6);
            builder.AddComponentParameter(58, "md", _drawerOpen ? 12 : 4);
            builder.AddComponentParameter(59, "lg", _drawerOpen ? 12 : 3);
            builder.AddComponentParameter(60, "xl", _drawerOpen ? 12 : 2);
            builder.AddAttribute(61, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<MudPaper>(62);
                cardBuilder.AddComponentParameter(63, "Class", "report-selector-card");
                cardBuilder.AddComponentParameter(64, "Elevation", 0);
                cardBuilder.AddAttribute(65, "ChildContent", (RenderFragment)(contentBuilder => BuildCardContent(contentBuilder, item)));
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildCardContent(RenderTreeBuilder builder, DataReportInfo item)
        {
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "report-selector-content-container");
            // The whole content area is the click target; the lambda captures this card's item, so
            // each card passes its own report.
            builder.AddAttribute(68, "onclick", new Action(() => OnCardClicked(item)));

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "report-selector-title");
            builder.OpenComponent<MudIcon>(71);
            builder.AddComponentParameter(72, "Class", "report-selector-title-icon");
            builder.AddComponentParameter(73, "Icon", item.Icon);
            builder.CloseComponent();
            builder.OpenComponent<AlsalioText>(75);
            builder.AddComponentParameter(76, "Typo", Typo.subtitle2);
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(titleBuilder =>
                titleBuilder.AddContent(78, item.Title)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "report-selector-info-container");
            builder.OpenComponent<AlsalioText>(82);
            builder.AddComponentParameter(83, "Typo", Typo.body2);
            builder.AddComponentParameter(84, "FontWeight", TextFontWeight.Medium);
            builder.AddComponentParameter(85, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(infoBuilder =>
                infoBuilder.AddContent(87, item.AdditionalInformation)));
            builder.CloseComponent();

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "report-selector-lottie-container");
            // A custom element, not a Blazor component; Blazor only writes these attributes onto
            // it, with item.Image as the source.
            builder.OpenElement(91, "dotlottie-player");
            builder.AddAttribute(92, "src", item.Image);
            builder.AddAttribute(93, "background", "transparent");
            builder.AddAttribute(94, "speed", "1");
            builder.AddAttribute(95, "style", "width: 100px; height: 100px");
            builder.AddAttribute(96, "direction", "1");
            builder.AddAttribute(97, "mode", "normal");
            // A name-only AddAttribute adds loop and autoplay as valueless boolean attributes.
            builder.AddAttribute(98, "loop");
            builder.AddAttribute(99, "autoplay");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Without Items, the previous categories and selection stay as they were.
            if (Items == null)
            {
                return;
            }

            // GroupBy keeps first-seen order; Items with categories A, B, A give A with two items,
            // then B with one.
            _categories = Items.GroupBy(x => x.Category).Select(x => new DataSelectorCategory
            {
                Category = x.Key,
                Items = x.ToList(),
            }).ToList();

            // Once a report is chosen, later parameter sets keep it. This includes one caused by
            // the query change from OnCardClicked, which sets _itemSelected before navigating.
            if (_itemSelected != null)
            {
                return;
            }

            if (DataSelected == null)
            {
                return;
            }

            // Null when no item's Code equals the query value. The drawer still opens with the
            // fallback title and an empty body, and the next parameter set repeats the lookup.
            _itemSelected = Items.FirstOrDefault(item => item.Code == DataSelected);

            OpenDrawer();
        }

        private void OpenDrawer()
        {
            _drawerOpen = true;
        }

        private void CloseDrawer()
        {
            _drawerOpen = false;
        }

        private void OnCardClicked(DataReportInfo item)
        {
            // An item with its own click delegate only runs that delegate: there is no selection,
            // no URL change and no drawer.
            if (item.OnClickProcess == null)
            {
                _itemSelected = item;

                if (!string.IsNullOrEmpty(item.Url))
                {
                    var uriBuilder = new UriBuilder(item.Url);
                    var queryDictionary = HttpUtility.ParseQueryString(uriBuilder.Query);

                    queryDictionary.Remove("dataSelected");
                    queryDictionary["dataSelected"] = item.Code;

                    uriBuilder.Query = queryDictionary.ToString();
                    var newPath = uriBuilder.ToString();

                    // Adds a history entry without a full reload; if NavManager is null, the URL
                    // update is skipped but the drawer still opens.
                    NavManager?.NavigateTo(newPath, forceLoad: false, replace: false);
                }

                OpenDrawer();
                // Requests a re-render so the side bar narrows and the drawer shows the new item.
                StateHasChanged();
            }
            else
            {
                item.OnClickProcess.Invoke();
            }
        }
    }
}
