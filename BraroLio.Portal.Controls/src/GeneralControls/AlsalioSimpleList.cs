/*
 * Renders a MudBlazor list of items whose text, title, subtext and optional avatar come from
 * delegates supplied by the caller, with an optional load-more prompt above the items. Selection
 * flows from the inner MudList into OnSelectedChanged. That method stores the item, records its id
 * through ItemId and then awaits SelectedValueChanged. While that await is pending, _isLoading and
 * _selectedId together make the render tree draw a small spinner on the row whose id matches.
 * ItemList, ItemText, Title and SubText must be set before the first render, because they are used
 * without null checks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioSimpleList<TItem> : ComponentBase
    {
        /// <summary>
        /// True only from the moment an item is picked until the awaited SelectedValueChanged
        /// callback returns. The render tree reads it to decide whether a spinner is drawn.
        /// </summary>
        private bool _isLoading;
        [Parameter]
        public bool Clickable { get; set; } = true;
        [Parameter]
        public bool Disable { get; set; }
        [Parameter]
        public TItem SelectedValue { get; set; }
        [Parameter]
        public EventCallback<TItem> SelectedValueChanged { get; set; }
        [Parameter]
        public ICollection<TItem> ItemList { get; set; }
        [Parameter]
        public RenderFragment<TItem> AvatarTemplate { get; set; }

        [Parameter]
        public Func<TItem, string> ItemText { get; set; }
        [Parameter]
        public Func<TItem, string> Avatar { get; set; }
        [Parameter]
        public Func<TItem, string> AvatarClass { get; set; }
        [Parameter]
        public Func<TItem, string> Title { get; set; }
        [Parameter]
        public Func<TItem, string> SubText { get; set; }
        /// <summary>
        /// Gives each item a string id. The picked item's id is stored in _selectedId and compared
        /// per row with string Equals, so every item sharing that id shows the spinner. When null,
        /// no id is stored and no spinner appears.
        /// </summary>
        [Parameter]
        public Func<TItem, string> ItemId { get; set; }
        [Parameter]
        public EventCallback OnLoadMore { get; set; }
        [Parameter]
        public bool EnableLoadMore { get; set; }
        /// <summary>
        /// Text drawn before the Load more link when EnableLoadMore is true.
        /// </summary>
        [Parameter]
        public string LoadMoreLabel { get; set; } = "Can't find?";


        /// <summary>
        /// Id of the last selected item, written only when ItemId is set. It is kept after loading
        /// ends and only matters while _isLoading is true.
        /// </summary>
        private string _selectedId = string.Empty;
        /// <summary>
        /// A value that is not a TItem, including null, leaves SelectedValue and _selectedId
        /// unchanged, yet SelectedValueChanged is still raised with the previous value. Blazor
        /// re-renders right after the synchronous part of this method runs. If the parent's handler
        /// has not finished by then, _isLoading is still true and the spinner shows. A second
        /// render follows once the handler completes and _isLoading is false.
        /// </summary>
        private async Task OnSelectedChanged(object newValue)
        {
            if (newValue is TItem item)
            {
                _isLoading = true;
                SelectedValue = item;
            }
            // Reads SelectedValue rather than the incoming value, so the stored id follows the
            // current item even when the incoming value was rejected above.
            if (ItemId != null && SelectedValue != null)
            {
                _selectedId = ItemId(SelectedValue);
            }

            await SelectedValueChanged.InvokeAsync(SelectedValue);
            _isLoading = false;
        }




        #region Build
        /// <summary>
        /// Builds the MudList with RenderTreeBuilder. Each sequence number is a constant tied to
        /// its call site so Blazor's diff can match frames between renders, and inside the item
        /// loop the same numbers repeat for every item.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudList<TItem>>(0);
            __builder.AddComponentParameter(1, "ReadOnly", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(!Clickable));
            __builder.AddComponentParameter(2, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(Disable));
            __builder.AddComponentParameter(3, "SelectedValue", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TItem>(SelectedValue));
            // MudList's changes go to OnSelectedChanged rather than straight to
            // SelectedValueChanged, so the loading flag and stored id are set first.
            __builder.AddComponentParameter(4, "SelectedValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<TItem>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<TItem>(this, value => OnSelectedChanged(value))));
            __builder.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                
                /* Load more option */
                if (EnableLoadMore)
                {
                    // Drawn inside the list before the first item, and still drawn when ItemList
                    // is empty.
                    __builder2.OpenComponent<AlsalioText>(6);
                    __builder2.AddComponentParameter(7, "Class", "pa-2 pb-5");

                    __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                    {
                        __builder3.AddContent(9, LoadMoreLabel);
                        __builder3.AddContent(10, " ");
                        __builder3.OpenComponent<MudLink>(11);
                        __builder3.AddComponentParameter(12, "Style", "margin: 2px 0 0 10px");
                        __builder3.AddComponentParameter(13, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                        // The Action wrapper discards the Task from OnLoadMore, so this click
                        // handler returns before the parent's load finishes. New items appear when
                        // the parent re-renders and passes an updated ItemList.
                        __builder3.AddComponentParameter(14, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, ((Action)(() => OnLoadMore.InvokeAsync())))));
                        __builder3.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            __builder4.AddContent(16, "Load more");
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();

                }

                /* Custom List render */
                foreach (var item in ItemList)
                {
                    __builder2.OpenComponent<MudBlazor.MudListItem<TItem>>(17);
                    // Avatar and AvatarClass are optional. When either delegate is null, null is
                    // passed for that argument to ListItemAvatar.Render.
                    __builder2.AddComponentParameter(18, "AvatarContent", ListItemAvatar.Render(Avatar?.Invoke(item), AvatarClass?.Invoke(item)));
                    // ItemText is called unguarded, so it must be set. Its result becomes the
                    // row's Text.
                    __builder2.AddComponentParameter(20, "Text", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(ItemText(item)));

                    // This is the value MudList hands back through SelectedValueChanged when the
                    // row is picked.
                    __builder2.AddComponentParameter(21, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<TItem>(item));

                    __builder2.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenElement(23, "div");
                        __builder3.AddAttribute(24, "style", "display:flex;");
                        __builder3.OpenComponent<MudBlazor.MudItem>(25);
                        // Splits the row on MudBlazor's 12-column grid: 11 columns for avatar and
                        // text here, and 1 column for the spinner below.
                        __builder3.AddComponentParameter(26, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(11));
                        __builder3.AddComponentParameter(27, "Style", "display:flex; align-items:center; gap:1rem;");
                        __builder3.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            if (AvatarTemplate != null)
                            {
                                __builder4.AddContent(29, AvatarTemplate(item));
                            }
                            __builder4.OpenComponent<MudBlazor.MudStack>(30);
                            __builder4.AddComponentParameter(31, "Spacing", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));

                            __builder4.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                            {
                                __builder5.OpenComponent<MudBlazor.MudText>(33);
                                __builder5.AddComponentParameter(34, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.subtitle2));
                                __builder5.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                                {
                                    // Title and SubText are invoked without null checks, so both
                                    // delegates are required.
                                    __builder6.AddContent(36, Title(item));
                                }));
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(37, "\r\n                        ");
                                __builder5.OpenComponent<MudBlazor.MudText>(38);
                                __builder5.AddComponentParameter(39, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body2));
                                __builder5.AddAttribute(40, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                                {
                                    __builder6.AddContent(41, SubText(item));
                                }));
                                __builder5.CloseComponent();
                                
                            }));
                            __builder4.CloseComponent();
                           
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(42, "\r\n                ");
                        __builder3.OpenComponent<MudBlazor.MudItem>(43);
                        __builder3.AddComponentParameter(44, "sm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(1));
                        __builder3.AddComponentParameter(45, "Style", "display:flex; align-items:center");
                        __builder3.AddAttribute(46, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            // The spinner needs three things: loading in progress, ItemId set, and
                            // this item's id equal to the stored one. For example, picking an item
                            // whose ItemId returns "7" stores "7", and during the await only rows
                            // whose ItemId returns "7" draw the spinner.
                            if (_isLoading && ItemId != null && _selectedId.Equals(ItemId(item)))
                            {
                                __builder4.OpenComponent<MudBlazor.MudProgressCircular>(47);
                                __builder4.AddComponentParameter(48, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                                __builder4.AddComponentParameter(49, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                                __builder4.AddComponentParameter(50, "Indeterminate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                                __builder4.CloseComponent();
                            }
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();                       
                       
                    }));
                    __builder2.CloseComponent();

                }
            }));
            __builder.CloseComponent();
        }
        #endregion
    }
}
