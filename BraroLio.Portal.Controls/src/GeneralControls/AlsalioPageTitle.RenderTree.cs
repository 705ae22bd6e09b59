/*
 * Renders a page header only when Title is non-empty. It can set the browser tab title to Title
 * through the framework's PageTitle component. It then draws a flex row with the title text and
 * TitleMiddleContent on the left and TitleRightContent on the right, and an optional SubTitle line
 * beneath the row. The subtitle takes the secondary text colour from the cascaded theme's light
 * palette.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;
public partial class AlsalioPageTitle
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A null or empty Title renders nothing at all: no tab title and no subtitle, even when
        // SubTitle is set.
        if (!string.IsNullOrEmpty(Title))
        {
            // With ChangePageTitle false, the header still renders but the tab title is not set
            // here.
            if (ChangePageTitle)
            {
                __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(0);
                __builder.AddAttribute(1, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(2, Title);
                }
                ));
                __builder.CloseComponent();
            }

            __builder.OpenElement(3, "div");
            // space-between pushes the left group and the right div to opposite ends of the row.
            __builder.AddAttribute(4, "style", "display: flex; justify-content: space-between; padding: 0px 0;");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "d-flex");
            // Centering vertically lines up the h3 title with whatever TitleMiddleContent holds.
            __builder.AddAttribute(7, "style", "align-items:center");
            __builder.OpenElement(8, "div");
            __builder.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(9);
            __builder.AddComponentParameter(10, "Typo", global::MudBlazor.Typo.h3);
            __builder.AddComponentParameter(11, "FontWeight", global::BraroLio.Portal.Model.Enums.TextFontWeight.SemiBold);
            __builder.AddAttribute(12, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.AddContent(13, Title);
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n            ");
            __builder.OpenElement(15, "div");
            // ml-2 puts a small gap between the title and the middle content.
            __builder.AddAttribute(16, "class", "ml-2");
            __builder.AddContent(17, TitleMiddleContent);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(18, "\r\n        \r\n\r\n        ");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "style", "display: flex; align-items: center");
            __builder.AddContent(21, TitleRightContent);
            __builder.CloseElement();
            __builder.CloseElement();
            // The subtitle sits outside the flex row, on its own line below it, and only when it
            // is non-empty.
            if (!string.IsNullOrEmpty(SubTitle))
            {
                __builder.OpenComponent<global::BraroLio.Portal.Controls.AlsalioText>(22);
                __builder.AddComponentParameter(23, "Typo", global::MudBlazor.Typo.body2);
                __builder.AddComponentParameter(24, "FontWeight", global::BraroLio.Portal.Model.Enums.TextFontWeight.Medium);
                // Without a cascaded MudTheme this passes null, so the text falls back to
                // AlsalioText's own color.
                __builder.AddComponentParameter(25, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                __builder.AddAttribute(26, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.AddContent(27, SubTitle);
                }
                ));
                __builder.CloseComponent();
            }
        }

    }
}
