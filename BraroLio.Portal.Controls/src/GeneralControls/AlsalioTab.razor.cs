using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls
{
    /// <summary>
    /// Single tab panel meant to sit inside AlsalioTabSet. Its Id is the key the set uses for address
    /// syncing and activation.
    /// </summary>
    public class AlsalioTab : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter]
        public bool Disable { get; set; }
        [Parameter] public bool Outlined { get; set; } = true;
        [Parameter] public string Class { get; set; } = "pt-2 pb-2 pl-3 pr-3 mt-1";

        /// <summary>
        /// This is a cascaded parameter from the tabpage parent,
        /// this allows the tab content min height to be manipulated at run time from parent
        /// Note this property must stay named as is, it should not be changed using cascadedparameter name below
        /// </summary>
        [CascadingParameter(Name = "MinHeightViewPortPercentage")]
        public int  MinHeightViewPortPercentage { get; set; }

        /// <summary>
        /// Gives "min-height:80vh;" for 80. Values outside 0 to 499 give no style. A value of 0,
        /// which is also what you get with no cascading parent, gives "min-height:0vh;".
        /// </summary>
        private string? ViewPortHeight()
        {
            return MinHeightViewPortPercentage is >= 0 and < 500 ? $"min-height:{MinHeightViewPortPercentage}vh;" : string.Empty;
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            //       <MudTabPanel Disabled ="Disable" Text="@Title" ID="Id" Class="pa-1">
            {
                __builder.OpenComponent<MudBlazor.MudTabPanel>(0);
                __builder.AddComponentParameter(1, "Disabled", Disable);
                __builder.AddComponentParameter(2, "Text", Title);
                __builder.AddComponentParameter(3, "ID", Id);
                __builder.AddComponentParameter(4, "Class", "pa-1");
                __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    // With no content the panel header still renders but its body stays empty,
                    // with no paper frame.
                    if (ChildContent != null)
                    {
                        //         <MudPaper Style="@ViewPortHeight()" Class="@Class" Elevation="0" Outlined="@Outlined" Square="true">
                        {
                            __builder2.OpenComponent<MudBlazor.MudPaper>(6);
                            __builder2.AddComponentParameter(7, "Style", ViewPortHeight());
                            __builder2.AddComponentParameter(8, "Class", Class);
                            __builder2.AddComponentParameter(9, "Elevation", 0);
                            __builder2.AddComponentParameter(10, "Outlined", Outlined);
                            __builder2.AddComponentParameter(11, "Square", true);
                            __builder2.AddAttribute(12, "ChildContent", (RenderFragment)(__builder3 =>
                            {
                                // @ChildContent
                                __builder3.AddContent(13, ChildContent);
                            }));
                            __builder2.CloseComponent();
                        }
                    }
                }));
                __builder.CloseComponent();
            }
        }
    }
}
