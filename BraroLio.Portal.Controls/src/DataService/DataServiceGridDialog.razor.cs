/*
 * Displays a given DataResult in a fixed-width MudDialog: a header row with an icon and a "Data"
 * title, a scrollable CSV grid below it, and an Ok button that closes the dialog. The table comes
 * in only through the DataResult parameter, and the dialog instance arrives as a cascading
 * parameter that Submit uses to close it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BraroLio.Portal.Model.Models.DataServices;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls.DataService
{
    /// <summary>
    /// Dialog showing a data result as a grid
    /// </summary>
    public class DataServiceGridDialog : AlsalioControlComponentBase
    {
        /// <summary>
        /// MudDialog
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Submit Dialog
        /// </summary>
        private void Submit() => MudDialog.Close();

        /// <summary>
        /// Cancel Dialog
        /// </summary>
        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Declare DataResult
        /// </summary>
        [Parameter]
        public DataResult DataResult { get; set; } = new DataResult();

        /// <summary>
        /// The dialog is pinned to 1000px wide with at least 800px of height, and the literal
        /// sequence numbers let the renderer pair frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Style", "min-width:1000px; max-width:1000px; min-height:800px;");
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
            {
                // The content paper is flat; the first div lays out icon and title on one line
                // with flex, centred vertically.
                content.OpenComponent<MudPaper>(3);
                content.AddComponentParameter(4, "Elevation", 0);
                content.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenElement(6, "div");
                    paper.AddAttribute(7, "style", "display: flex; align-items: center");
                    paper.OpenComponent<MudIcon>(8);
                    paper.AddComponentParameter(9, "Size", Size.Medium);
                    paper.AddComponentParameter(10, "Style", "margin:0 10px 0 0; color: var(--mud-palette-text-secondary)");
                    paper.AddComponentParameter(11, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/><g><path d=\"M19,5v14H5V5H19 M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3L19,3z\"/></g><path d=\"M14,17H7v-2h7V17z M17,13H7v-2h10V13z M17,9H7V7h10V9z\"/></g>");
                    paper.CloseComponent();
                    paper.OpenComponent<AlsalioText>(13);
                    paper.AddComponentParameter(14, "Style", "padding:10px 0");
                    paper.AddComponentParameter(15, "Typo", Typo.h4);
                    // When Theme is null, the null-conditional passes null as ThemeColor.
                    paper.AddComponentParameter(16, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                    paper.AddComponentParameter(17, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                    paper.AddAttribute(18, "ChildContent", (RenderFragment)(text => text.AddContent(19, "Data")));
                    paper.CloseComponent();
                    paper.CloseElement();

                    // This div caps the visible area at 700px, scrolling vertically while hiding
                    // horizontal overflow, and the grid inside is given a fixed 620px height.
                    paper.OpenElement(21, "div");
                    paper.AddAttribute(22, "style", "max-height: 700px; overflow: scroll; overflow-x: hidden");
                    paper.OpenComponent<MudPaper>(23);
                    paper.AddComponentParameter(24, "Elevation", 0);
                    paper.AddAttribute(25, "ChildContent", (RenderFragment)(gridPaper =>
                    {
                        gridPaper.OpenComponent<CsvGridComponent>(26);
                        gridPaper.AddComponentParameter(27, "Height", "620px");
                        gridPaper.AddComponentParameter(28, "DataResult", DataResult);
                        gridPaper.CloseComponent();
                    }));
                    paper.CloseComponent();
                    paper.CloseElement();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(29, "DialogActions", (RenderFragment)(actions =>
            {
                // Ok closes the dialog through Submit as a normal, not cancelled, result.
                actions.OpenComponent<MudButton>(30);
                actions.AddComponentParameter(31, "Color", Color.Primary);
                actions.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddAttribute(33, "ChildContent", (RenderFragment)(button => button.AddContent(34, "Ok")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
