/*
 * Renders a list of comments, each with an avatar and status badge, author name, creation time and
 * text. When the item allows it, an edit button turns the row into an inline text field with Save
 * and Cancel buttons. Edit state lives on each CommentViewModel's State, which OnOpenEditArea and
 * OnCloseEditArea switch between ReadOnly and Editable. _backupContent keeps the text from before
 * editing so Cancel can restore it. Typing writes straight into item.Text, Save only raises OnEdit
 * with the item without changing State, and EditLoading from the parent disables Save while that
 * work runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.GeneralControls
{
    
    public class AlsalioUserActivityList : ComponentBase
    {       
        /// <summary>
        /// Holds a single text: the one captured when the most recent row was opened for editing.
        /// That is why OnOpenEditArea closes other open rows before overwriting it, so each closed
        /// row gets back its own text.
        /// </summary>
        private string _backupContent = string.Empty;
        /// <summary>
        /// Feeds only the Save button's Disabled, so while it is true, Save cannot be pressed again
        /// during the parent's OnEdit handling.
        /// </summary>
        [Parameter]
        public bool EditLoading { get; set; }
        /// <summary>
        /// Must be non-null, because the render reads Count and OnOpenEditArea filters it without a
        /// guard. State and Text are written on the caller's own objects in this list.
        /// </summary>
        [Parameter]
        public List<CommentViewModel> ItemList { get; set; }
        /// <summary>
        /// Raised by Save with the row's item. Its Text already holds the edited value, because the
        /// text field binds to it directly.
        /// </summary>
        [Parameter]
        public EventCallback<CommentViewModel> OnEdit { get; set; }

        /// <summary>
        /// Opens one row for editing and stores its current text as the backup. Example: row A was
        /// opened with "hi" and edited to "hello". Clicking Edit on row B first closes A, setting
        /// A.Text back to "hi". Only then does _backupContent take B's text and B become Editable.
        /// </summary>
        private void OnOpenEditArea(CommentViewModel item)
        {
            // A row still in Editable when switched back here is closed through OnCloseEditArea,
            // so its backup is restored.
            foreach (var open in ItemList.Where(it => it.State is CommentStateType.Editable).ToList())
                OnCloseEditArea(open);
            _backupContent = item.Text;
            item.State = CommentStateType.Editable;
            StateHasChanged();
        }

        /// <summary>
        /// Returns a row to ReadOnly and puts back the text from _backupContent, dropping anything
        /// typed. The restored text is whatever the latest OnOpenEditArea stored. Cancel and
        /// OnOpenEditArea both call it.
        /// </summary>
        private void OnCloseEditArea(CommentViewModel item)
        {
            item.State = CommentStateType.ReadOnly;
            item.Text = _backupContent;
            StateHasChanged();
        }
        #region Build
        /// <summary>
        /// Builds one MudList row per comment. Sequence numbers are fixed per call site and repeat
        /// for every item in the loop so Blazor's diff can match frames.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudList<CommentViewModel>>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // An empty list draws a single No Records line and returns before the loop, so no
                // list items are created.
                if (ItemList.Count is 0)
                {
                    __builder2.AddMarkupContent(2, "<div>No Records.</div>");
                    return;
                }
                foreach (CommentViewModel item in ItemList)
                {
                    __builder2.OpenComponent<MudBlazor.MudListItem<CommentViewModel>>(3);
                    __builder2.AddComponentParameter(4, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<CommentViewModel>(item));
                    __builder2.AddAttribute(5, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) =>
                    {
                        __builder3.OpenElement(6, "div");
                        __builder3.AddAttribute(7, "style", "display: flex");
                        __builder3.OpenElement(8, "div");
                        __builder3.AddAttribute(9, "class", "d-inline");
                        __builder3.OpenComponent<MudBlazor.MudBadge>(10);
                        // Badge color and icon come from the item's StatusColor and Icon, and the
                        // badge overlays the avatar image taken from PictureUrl.
                        __builder3.AddComponentParameter(11, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(item.StatusColor));
                        __builder3.AddComponentParameter(12, "Overlap", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddComponentParameter(13, "Bordered", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddComponentParameter(14, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(item.Icon));
                        __builder3.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<MudBlazor.MudAvatar>(16);
                            __builder4.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                            {
                                __builder5.OpenComponent<MudBlazor.MudImage>(18);
                                __builder5.AddComponentParameter(19, "Src", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(item.PictureUrl));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(20, "\r\n                    ");
                        __builder3.OpenElement(21, "div");
                        __builder3.AddAttribute(22, "class", "d-inline");
                        __builder3.OpenElement(23, "div");
                        __builder3.AddAttribute(24, "class", "d-block");
                        // Header line with the first name, then CreatedAt in gray. CreatedAt is
                        // rendered as given, with no formatting here.
                        __builder3.OpenComponent<MudBlazor.MudItem>(25);
                        __builder3.AddComponentParameter(26, "Style", "display:flex;");
                        __builder3.AddComponentParameter(27, "Class", "ml-2");
                        __builder3.AddAttribute(28, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<MudBlazor.MudText>(29);
                            __builder4.AddComponentParameter(30, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.subtitle2));
                            __builder4.AddComponentParameter(31, "class", "d-inline");
                            __builder4.AddAttribute(32, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                            {
                                __builder5.AddContent(33, item.FirstName);
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(34, "\r\n                                ");
                            __builder4.OpenComponent<MudBlazor.MudText>(35);
                            __builder4.AddComponentParameter(36, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.subtitle2));
                            __builder4.AddComponentParameter(37, "Style", "color:darkgray; d-inline");
                            __builder4.AddComponentParameter(38, "Class", "ml-1");
                            __builder4.AddAttribute(39, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                            {
                                __builder5.AddContent(40, item.CreatedAt);
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(41, "\r\n                        ");
                        __builder3.OpenElement(42, "div");
                        __builder3.AddAttribute(43, "class", "d-block");
                        __builder3.OpenComponent<MudBlazor.MudItem>(44);
                        __builder3.AddComponentParameter(45, "Class", "ml-2 mt-3");
                        // Fixed 750px width for the body. The read-only text also gets a 750px max
                        // width with word breaking so long comments wrap instead of widening the
                        // row.
                        __builder3.AddComponentParameter(46, "Style", "width:750px;");
                        __builder3.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                        {
                            // ReadOnly rows show the text and actions and then return. Any other
                            // State falls through to the edit field below.
                            if (item.State is CommentStateType.ReadOnly)
                            {
                                __builder4.OpenComponent<MudBlazor.MudText>(48);
                                __builder4.AddComponentParameter(49, "Style", "overflow-wrap:break-word; max-width:750px");
                                __builder4.AddComponentParameter(50, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.body2));
                                __builder4.AddAttribute(51, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                                {
                                    __builder5.AddContent(52, item.Text);
                                }));
                                __builder4.CloseComponent();
                                __builder4.AddMarkupContent(53, "\r\n                                ");
                                __builder4.OpenComponent<MudBlazor.MudItem>(54);
                                __builder4.AddComponentParameter(55, "Style", "display:flex;");
                                __builder4.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                                {
                                    if (item.AllowEdit)
                                    {
                                        __builder5.OpenComponent<MudBlazor.MudIconButton>(57);
                                        __builder5.AddComponentParameter(58, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                                        __builder5.AddComponentParameter(59, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                                        __builder5.AddComponentParameter(60, "title", "Edit");
                                        __builder5.AddComponentParameter(61, "Class", "ml-1");
                                        __builder5.AddComponentParameter(62, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                                        // Edit goes through OnOpenEditArea, which closes any other
                                        // open row before opening this one. The button exists only
                                        // when AllowEdit is true.
                                        __builder5.AddComponentParameter(63, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, ((Action)(() => OnOpenEditArea(item))))));
                                        __builder5.CloseComponent();
                                    }
                                    // UpdatedAt is shown beside the edit button only when it is a
                                    // non-empty string.
                                    if (!string.IsNullOrEmpty(item.UpdatedAt))
                                    {
                                        __builder5.OpenComponent<MudBlazor.MudText>(64);
                                        __builder5.AddComponentParameter(65, "Typo", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Typo>(Typo.subtitle2));
                                        __builder5.AddComponentParameter(66, "Style", "color:darkgray; d-inline");
                                        __builder5.AddComponentParameter(67, "Class", "ml-1");
                                        __builder5.AddAttribute(68, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                                        {
                                            __builder6.AddContent(69, item.UpdatedAt);
                                        }));
                                        __builder5.CloseComponent();
                                    }
                                }));
                                __builder4.CloseComponent();
                                return;
                            }
                            // Edit mode: Value and ValueChanged bind to item.Text, so each change
                            // the field commits is written to the caller's object right away.
                            // Cancel relies on _backupContent to undo it.
                            __builder4.OpenComponent<MudBlazor.MudTextField<string>>(70);
                            __builder4.AddComponentParameter(71, "Style", "overflow-wrap:break-word;");
                            __builder4.AddComponentParameter(72, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Variant>(Variant.Text));
                            // Required only affects MudBlazor's field validation. Save's Disabled
                            // depends on EditLoading alone.
                            __builder4.AddComponentParameter(73, "Required", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                            __builder4.AddComponentParameter(74, "AutoGrow", true);
                            __builder4.AddComponentParameter(75, "Placeholder", "Edit your comment here");
                            __builder4.AddComponentParameter(76, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(item.Text));
                            __builder4.AddComponentParameter(77, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => item.Text = __value, item.Text))));
                            __builder4.CloseComponent();
                            __builder4.OpenComponent<MudBlazor.MudIconButton>(78);
                            __builder4.AddComponentParameter(79, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                            __builder4.AddComponentParameter(80, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                            __builder4.AddComponentParameter(81, "title", "Save");
                            __builder4.AddComponentParameter(82, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>"));
                            __builder4.AddComponentParameter(83, "Disabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(EditLoading));
                            // Save leaves State and _backupContent unchanged, so the row stays in
                            // edit mode until something else sets its State. The Action wrapper
                            // discards the Task from OnEdit.
                            __builder4.AddComponentParameter(84, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, ((Action)(() => OnEdit.InvokeAsync(item))))));
                            __builder4.CloseComponent();
                            __builder4.OpenComponent<MudBlazor.MudIconButton>(85);
                            __builder4.AddComponentParameter(86, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Color>(Color.Primary));
                            __builder4.AddComponentParameter(87, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Size>(Size.Small));
                            __builder4.AddComponentParameter(88, "title", "Cancel");
                            __builder4.AddComponentParameter(89, "Icon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>"));
                            // Cancel restores the text from before editing and returns the row to
                            // ReadOnly.
                            __builder4.AddComponentParameter(90, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, ((Action)(() => OnCloseEditArea(item))))));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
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
