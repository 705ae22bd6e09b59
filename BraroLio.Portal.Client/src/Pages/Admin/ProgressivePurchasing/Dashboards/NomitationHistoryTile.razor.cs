/*
 * Shows the nomination history card: a paper panel with a fixed heading, followed by either a
 * loading spinner or the NominationHistory component, depending on the Loading parameter. When
 * loading has finished and the nomination list is empty, a centred notice follows the history
 * component, which is still rendered with the empty list. The cascaded theme supplies the notice's
 * secondary text colour.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
   [Authorize]
   public class NomitationHistoryTile : ComponentBase
   {
      [CascadingParameter]
      public required MudTheme Theme { get; set; }
      [Parameter]
      public List<ContractNominationDto> ContractNominations { get; set; } = new();
      [Parameter]
      public string OrgCode { get; set; } = string.Empty;

      /// <summary>
      /// Starts true, so the spinner shows until the parent passes false.
      /// </summary>
      [Parameter]
      public bool Loading { get; set; } = true;

      protected override void BuildRenderTree(RenderTreeBuilder builder)
      {
         builder.OpenComponent<MudPaper>(0);
         builder.AddComponentParameter(1, "Style", "height: 100%;");
         // The panel body is RenderPaperContent passed as a method-group fragment, so it renders
         // as the paper's child content.
         builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderPaperContent);
         builder.CloseComponent();
      }

      private void RenderPaperContent(RenderTreeBuilder builder)
      {
         builder.OpenComponent<AlsalioText>(0);
         builder.AddComponentParameter(1, "Style", "margin-left: 15px;  padding: 15px 0;");
         builder.AddComponentParameter(2, "FontWeight", TextFontWeight.SemiBold);
         builder.AddComponentParameter(3, "Typo", Typo.h6);
         builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Nomination History")));
         builder.CloseComponent();

         // While loading, only the heading and a centred 200px spinner are emitted. The early
         // return skips both the history component and the empty notice.
         if (Loading)
         {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "height: 200px; width: 100%; display: flex; align-items: center; justify-content: center");
            builder.OpenComponent<MudProgressCircular>(7);
            builder.AddComponentParameter(8, "Color", Color.Primary);
            builder.AddComponentParameter(9, "Indeterminate", true);
            builder.AddComponentParameter(10, "Size", Size.Large);
            builder.CloseComponent();
            builder.CloseElement();
            return;
         }

         // Sequence numbers continue on from the loading branch instead of restarting, so each
         // number stays unique within this fragment.
         builder.OpenComponent<NominationHistory>(11);
         builder.AddComponentParameter(12, "OrgCode", OrgCode);
         builder.AddComponentParameter(13, "ContractNominations", ContractNominations);
         builder.CloseComponent();

         // The empty notice is added after the history component, not in its place.
         if (ContractNominations.Count == 0)
         {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "style", "min-height: 200px; display: flex; justify-content: center; align-items: center");
            builder.OpenComponent<AlsalioText>(16);
            builder.AddComponentParameter(17, "Align", Align.Center);
            builder.AddComponentParameter(18, "FontWeight", TextFontWeight.Bold);
            // The null-conditional access leaves the colour null if no theme cascades.
            builder.AddComponentParameter(19, "ThemeColor", Theme?.PaletteLight.TextSecondary);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(message => message.AddMarkupContent(0, "\r\n                    No data available\r\n                ")));
            builder.CloseComponent();
            builder.CloseElement();
         }
      }
   }
}
