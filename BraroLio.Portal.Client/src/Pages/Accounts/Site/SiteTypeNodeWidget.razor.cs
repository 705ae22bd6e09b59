/*
 * Renders one site-type node of a Blazor.Diagrams diagram as a captioned card: the house type as a
 * bold heading, a picture chosen from that house type, two lines of meter and load text, one port
 * renderer per node port, and then an inline style block. GetHouseTypeIcon supplies the picture
 * and AddText supplies the text lines that BuildRenderTree places.
 */
using Blazor.Diagrams.Components.Renderers;
using Blazor.Diagrams.Core.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Accounts.Site;

[Authorize]
public class SiteTypeNodeWidget : ComponentBase
{
    private const string Styles = """
        <style>
            .site-type-container {
                width: 160px;
            }
            .site-type-card {
                border: 1px black solid;
                text-align: center;
                border-radius: 5px;
                padding: 10px;
                width: 100%;
                height: 250px;
            }
            .site-type-img-container {
                min-height: 110px;
                display: flex;
                justify-content: center;
                align-items: center;
                flex-direction: column;
                padding: 30px 0;
            }
            .site-type-img {
                width: 100px;
                height: 100px;
            }
        </style>
        """;

    [Parameter]
    public SiteTypeNode Node { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "site-type-container");

        // The heading sits above the bordered card rather than inside it, and it uses body1 where
        // the card lines use body2.
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "style", "text-align: center");
        AddText(builder, 4, Typo.body1, Node.HouseType, bold: true);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "site-type-card");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "site-type-img-container");
        builder.OpenComponent<MudImage>(9);
        builder.AddComponentParameter(10, "Src", GetHouseTypeIcon());
        builder.AddComponentParameter(11, "Elevation", 0);
        builder.AddComponentParameter(12, "Class", "site-type-img");
        builder.CloseComponent();
        builder.CloseElement();

        AddText(builder, 13, Typo.body2, Node.MeterType);
        // The unit is fixed here, so an AvgDailyLoad of 8.2 reads "8.2kWh per day".
        AddText(builder, 14, Typo.body2, $"{Node.AvgDailyLoad}kWh per day");

        // Ports follow the text inside the card, and SetKey on each port lets the diff keep each
        // renderer with its own port across renders.
        foreach (PortModel port in Node.Ports)
        {
            builder.OpenComponent<PortRenderer>(15);
            builder.AddComponentParameter(16, "Port", port);
            builder.SetKey(port);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, Styles);
    }

    private string GetHouseTypeIcon()
    {
        // Matching is on the upper-cased value, so "factory" maps to the factory icon; a null
        // HouseType skips ToUpper through ?. and, like any value not listed, falls to the mansion
        // default, which is the same icon as RESIDENTIAL.
        return Node.HouseType?.ToUpper() switch
        {
            "BUSINESS" => "img/icon/store.svg",
            "FACTORY" => "img/icon/factory.svg",
            "RESIDENTIAL" => "img/icon/mansion.svg",
            "GENERATOR" => "img/icon/generator.svg",
            _ => "img/icon/mansion.svg"
        };
    }

    private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, object content, bool bold = false)
    {
        // The region scopes the inner sequence numbers so that this helper can be called several
        // times within one render.
        builder.OpenRegion(sequence);
        builder.OpenComponent<AlsalioText>(0);
        builder.AddComponentParameter(1, "Typo", typo);
        if (bold)
        {
            builder.AddComponentParameter(2, "FontWeight", TextFontWeight.Bold);
        }
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(child => child.AddContent(0, content)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
