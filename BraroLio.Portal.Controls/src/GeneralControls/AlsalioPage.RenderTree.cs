/*
 * Lays out a standard page inside an AlsalioContainer, in this order: an automatic breadcrumb, the
 * AlsalioPageTitle header built from Title, SubTitle and TitleRightContent, the optional
 * HeaderContent, then a full-width paper holding ChildContent. Every value is passed straight
 * through, and the component keeps no state of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioPage
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<AlsalioContainer>(0);
        __builder.AddComponentParameter(1, "Class", "pt-0");
        __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<AlsalioBreadCrumbAuto>(3);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(4, "\r\n    ");
            __builder2.OpenComponent<AlsalioPageTitle>(5);
            __builder2.AddComponentParameter(6, "Title", Title);
            __builder2.AddComponentParameter(7, "SubTitle", SubTitle);
            __builder2.AddComponentParameter(8, "TitleRightContent", TitleRightContent);
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(9, "\r\n    ");
            // A null HeaderContent adds nothing, so the paper follows the title directly.
            __builder2.AddContent(10, HeaderContent);
            __builder2.AddMarkupContent(11, "\r\n    ");
            __builder2.OpenComponent<MudPaper>(12);
            __builder2.AddComponentParameter(13, "Class", "mt-6 px-6");
            __builder2.AddComponentParameter(14, "Width", "100%");
            // MinHeight is passed to the paper unchanged, including when it is null.
            __builder2.AddComponentParameter(15, "MinHeight", MinHeight);
            __builder2.AddAttribute(16, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.AddContent(17, ChildContent);
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
