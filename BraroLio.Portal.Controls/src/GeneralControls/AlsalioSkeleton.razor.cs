/*
 * Draws a MudBlazor skeleton placeholder by writing the render tree by hand from its parameters,
 * with the inline markup comments showing the Razor source of each block. BuildRenderTree reads
 * the three layout flags in order and emits a single layout, passing the size parameters to
 * MudSkeleton as CSS strings. Count only shapes the List layout, and DetailMaxWidth and
 * DetailMaxHeight only affect the Detail layout. Each render rebuilds the tree from the current
 * parameter values, so changing a flag switches the layout on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls
{
    /// <summary>
    /// Loading placeholder with three layouts. The List flag wins over Detail, and Detail wins over
    /// Full. With no flag set, nothing is rendered.
    /// </summary>
    public class AlsalioSkeleton : ComponentBase
    {
        [Parameter] public bool List { get; set; } = false;

        [Parameter]
        public bool Detail { get; set; } = false;

        [Parameter]
        public bool Full { get; set; } = false;

        /// <summary>
        /// Only the List layout reads this. A negative value draws no rows, because the loop starts
        /// at 0 and runs only while i &lt;= Count.
        /// </summary>
        [Parameter]
        public int Count { get; set; } = 5;

        [Parameter]
        public string ListMaxWidth { get; set; } = "350px";

        /// <summary>
        /// This height is shared by both parts of each list row and also by the circle in the
        /// Detail layout.
        /// </summary>
        [Parameter]
        public string ListMaxHeight { get; set; } = "50px";

        [Parameter]
        public string DetailMaxWidth { get; set; } = "350px";

        /// <summary>
        /// Sets the height of the large bottom block in the Detail layout, whose width is fixed at
        /// 100% and capped at 1200px.
        /// </summary>
        [Parameter]
        public string DetailMaxHeight { get; set; } = "450px";

        /// <summary>
        /// Each integer passed to an Open or Add call is a sequence number that Blazor uses to diff
        /// renders. Each is a fixed literal tied to its position, and the branches use separate
        /// ranges: 0 to 12 for List, 13 to 29 for Detail, and 30 to 32 for Full. Keep them constant
        /// and distinct when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (List)
            {

                // <MudList>
                {
                    __builder.OpenComponent<MudList<string>>(0);
                    // The rows are emitted inside a ChildContent fragment, so MudList renders them
                    // as its children when it invokes the fragment.
                    __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
                    {
                        // The bound is inclusive, so Count = 5 draws six rows and Count = 0 still
                        // draws one.
                        for (var i = 0; i <= Count; i++)
                        {
                            // <MudListItem>
                            {
                                // Each row pairs a 50px circle with a bar. Both take ListMaxHeight
                                // so they line up.
                                __builder2.OpenComponent<MudListItem<string>>(2);
                                // Every row in the loop reuses sequences 2 to 12. Because the
                                // sequence numbers repeat, Blazor matches the rows by their order
                                // between renders.
                                __builder2.AddAttribute(3, "ChildContent", (RenderFragment)(__builder3 =>
                                {
                                    // <MudSkeleton SkeletonType="SkeletonType.Circle" Width="50px" Height="@ListMaxHeight" />
                                    {
                                        __builder3.OpenComponent<MudSkeleton>(4);
                                        __builder3.AddComponentParameter(5, "SkeletonType", SkeletonType.Circle);
                                        __builder3.AddComponentParameter(6, "Width", "50px");
                                        __builder3.AddComponentParameter(7, "Height", ListMaxHeight);
                                        __builder3.CloseComponent();
                                    }
                                    // Whitespace between the two row skeletons, kept from the
                                    // markup.
                                    __builder3.AddMarkupContent(8, "\r\n                ");
                                    // <MudSkeleton SkeletonType="SkeletonType.Rectangle" Width="@ListMaxWidth" Height="@ListMaxHeight" />
                                    {
                                        __builder3.OpenComponent<MudSkeleton>(9);
                                        __builder3.AddComponentParameter(10, "SkeletonType", SkeletonType.Rectangle);
                                        __builder3.AddComponentParameter(11, "Width", ListMaxWidth);
                                        __builder3.AddComponentParameter(12, "Height", ListMaxHeight);
                                        __builder3.CloseComponent();
                                    }
                                }));
                                __builder2.CloseComponent();
                            }
                        }
                    }));
                    __builder.CloseComponent();
                }
                // Return early so that only one layout is ever emitted, even when several flags
                // are true.
                return;
            }

            if (Detail)
            {

                // <MudSkeleton SkeletonType="SkeletonType.Circle" Width="50px" Height="@ListMaxHeight" />
                {
                    // The Detail circle uses ListMaxHeight rather than DetailMaxHeight, so its
                    // height follows the list setting.
                    __builder.OpenComponent<MudSkeleton>(13);
                    __builder.AddComponentParameter(14, "SkeletonType", SkeletonType.Circle);
                    __builder.AddComponentParameter(15, "Width", "50px");
                    __builder.AddComponentParameter(16, "Height", ListMaxHeight);
                    __builder.CloseComponent();
                }
                __builder.AddMarkupContent(17, "\r\n    ");
                // <MudSkeleton SkeletonType="SkeletonType.Rectangle" Class="mt-5" Width="@DetailMaxWidth" Height="50px;" />
                {
                    __builder.OpenComponent<MudSkeleton>(18);
                    __builder.AddComponentParameter(19, "SkeletonType", SkeletonType.Rectangle);
                    __builder.AddComponentParameter(20, "Class", "mt-5");
                    __builder.AddComponentParameter(21, "Width", DetailMaxWidth);
                    // The height literal keeps its trailing semicolon as written in the markup.
                    __builder.AddComponentParameter(22, "Height", "50px;");
                    __builder.CloseComponent();
                }
                __builder.AddMarkupContent(23, "\r\n    ");
                // <MudSkeleton SkeletonType="SkeletonType.Rectangle" Class="mt-5" Width="100%" Style="max-width:1200px" Height="@DetailMaxHeight" />
                {
                    __builder.OpenComponent<MudSkeleton>(24);
                    __builder.AddComponentParameter(25, "SkeletonType", SkeletonType.Rectangle);
                    __builder.AddComponentParameter(26, "Class", "mt-5");
                    __builder.AddComponentParameter(27, "Width", "100%");
                    __builder.AddComponentParameter(28, "Style", "max-width:1200px");
                    __builder.AddComponentParameter(29, "Height", DetailMaxHeight);
                    __builder.CloseComponent();
                }
                return;
            }

            if (Full)
            {
                // <MudSkeleton SkeletonType="SkeletonType.Rectangle" Height="100%"/>
                {
                    // A 100% height fills the parent only when the parent has a definite CSS
                    // height.
                    __builder.OpenComponent<MudSkeleton>(30);
                    __builder.AddComponentParameter(31, "SkeletonType", SkeletonType.Rectangle);
                    __builder.AddComponentParameter(32, "Height", "100%");
                    __builder.CloseComponent();
                }
            }



        }
    }
}
