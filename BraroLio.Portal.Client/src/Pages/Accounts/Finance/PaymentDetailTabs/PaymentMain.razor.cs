/*
 * Lays out a payment's details in a two-column MudGrid, with PaymentData shown in an info card in
 * the md=4 column. The md=8 column gets a minimum height of 80vh but no child content, so it
 * renders empty. The component has no lifecycle overrides or state of its own; each render
 * reflects only the PaymentData parameter it receives.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Accounts.Finance.PaymentDetailTabs
{
    [Authorize]
    public class PaymentMain : ComponentBase
    {
        /// <summary>
        /// Keys map to (text, link) pairs and are passed unchanged to AlsalioInfoCard, including
        /// when the dictionary is null.
        /// </summary>
        [Parameter]
        public Dictionary<string, (string, string)>? PaymentData { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Justify", Justify.FlexStart);
            builder.AddComponentParameter(2, "Style", "justify-content:space-between;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "md", 4);
                grid.AddAttribute(2, "ChildContent", (RenderFragment)RenderInformation);
                grid.CloseComponent();

                // Numbers 3 to 5 continue from the first item's 0 to 2 within the same fragment,
                // which keeps every sequence number in that fragment unique for diffing.
                grid.OpenComponent<MudItem>(3);
                grid.AddComponentParameter(4, "md", 8);
                grid.AddComponentParameter(5, "Style", "min-height:80vh");
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderInformation(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2");
            builder.AddComponentParameter(3, "Style", "background-color:var(--mud-palette-background-grey);");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<AlsalioInfoCard>(0);
                paper.AddComponentParameter(1, "Title", "Information");
                paper.AddComponentParameter(2, "KeyValueDictionary", PaymentData);
                paper.AddComponentParameter(3, "Style", "background-color:transparent;margin-bottom:5px;");
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
