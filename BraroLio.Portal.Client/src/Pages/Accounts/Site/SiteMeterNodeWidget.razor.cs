/*
 * Renders one meter node of a Blazor.Diagrams diagram as a fixed-width card by building the render
 * tree by hand: two icons, four labelled columns of node values, one port renderer per node port,
 * and then an inline style block. BuildRenderTree reads every value from the Node parameter and
 * picks the second icon through GetLoadIcon. It hands each icon and text line to AddIcon and
 * AddText, which wrap their output in regions so that their inner sequence numbers can restart at
 * zero.
 */
using System;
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
public class SiteMeterNodeWidget : ComponentBase
{
    private const string IconCellStyle = "height: 100%; display: flex;align-items: center";
    private const string IconClass = "site-meter-icon";
    private const string ColumnClass = "site-meter-column";

    /// <summary>
    /// Emitted as raw markup after the container on every render, so each widget instance puts its
    /// own copy of these rules into the page; the class names here must match the ones set in
    /// BuildRenderTree.
    /// </summary>
    private const string Styles = """
        <style>
            .site-meter-container {
                width: 550px;
            }
            .site-meter-card {
                border: 1px black solid;
                text-align: center;
                border-radius: 5px;
                padding: 10px;
                width: 100%;
                height: 90px;
                display: flex;
                justify-content: flex-start;
            }
            .site-meter-icon {
                height: 30px;
                width: 30px;
            }
            .site-meter-value-container {
                display: flex;
                justify-content: space-between;
                text-align: left
            }
            .site-meter-column {
                margin-left: 10px;
                min-width: 70px;
            }
        </style>
        """;

    [Parameter]
    public SiteMeterNode Node { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals so that the renderer can diff one render against the
    /// next by position, and new elements need literals that keep them in ascending source order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "site-meter-container");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "site-meter-card");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "style", IconCellStyle);
        AddIcon(builder, 6, "img/icon/electric-meter.svg");
        builder.CloseElement();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", IconCellStyle);
        AddIcon(builder, 9, GetLoadIcon());
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "site-meter-value-container");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", ColumnClass);
        AddText(builder, 14, Node.InstallationTypeCode, bold: true);
        AddText(builder, 15, $"{Node.SerialNumber}-{Node.RegisterId}");
        AddText(builder, 16, $"Channel: {Node.Suffix}");
        builder.CloseElement();

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", ColumnClass);
        builder.AddAttribute(19, "style", "min-width: 120px");
        AddText(builder, 20, "Average Daily Use", bold: true);
        // No separator is inserted, so an AvgDailyLoad of 12.5 with UnitsOfMeasure "kWh" shows as
        // "12.5kWh".
        AddText(builder, 21, $"{Node.AvgDailyLoad}{Node.UnitsOfMeasure}");
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", ColumnClass);
        AddText(builder, 24, "ToU", bold: true);
        AddText(builder, 25, Node.Tou);
        builder.CloseElement();

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", ColumnClass);
        builder.AddAttribute(28, "style", "min-width: 160px");
        AddText(builder, 29, "Tariff", bold: true);
        AddText(builder, 30, Node.NetworkTariffCode);
        AddText(builder, 31, Node.NetworkAdditionalInformation);
        builder.CloseElement();

        builder.CloseElement();

        // Ports are added after the value container closes, so they sit inside the card itself;
        // every iteration reuses sequence 32, and SetKey on the port object lets the diff match
        // each renderer to its own port when ports are added or removed.
        foreach (PortModel port in Node.Ports)
        {
            builder.OpenComponent<PortRenderer>(32);
            builder.AddComponentParameter(33, "Port", port);
            builder.SetKey(port);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(34, Styles);
    }

    /// <summary>
    /// The checks run in order: a Suffix starting with B in either case gives the solar icon even
    /// when ControlledLoad is "YES", and otherwise only the exact, case-sensitive "YES" gives the
    /// clock, so "yes" falls through to the bulb; Suffix must be non-null because it is
    /// dereferenced directly.
    /// </summary>
    private string GetLoadIcon()
    {
        if (Node.Suffix.StartsWith("B", StringComparison.OrdinalIgnoreCase))
        {
            return "img/icon/solar-panel.svg";
        }

        if (Node.ControlledLoad == "YES")
        {
            return "img/icon/Clock.svg";
        }

        return "img/icon/active-bulb.svg";
    }

    private static void AddIcon(RenderTreeBuilder builder, int sequence, string source)
    {
        // The region assigns the caller's sequence number to this whole subtree, so the inner
        // numbers 0 to 3 don't clash with the caller's and AddIcon can be called several times in
        // one render.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudImage>(0);
        builder.AddComponentParameter(1, "Src", source);
        builder.AddComponentParameter(2, "Elevation", 0);
        builder.AddComponentParameter(3, "Class", IconClass);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Content is taken as object and written into a ChildContent fragment, so strings and numbers
    /// both appear through the same AlsalioText with body2 typography.
    /// </summary>
    private static void AddText(RenderTreeBuilder builder, int sequence, object content, bool bold = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<AlsalioText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.body2);
        if (bold)
        {
            // When not bold, FontWeight is omitted rather than set, which leaves AlsalioText's
            // default weight in place.
            builder.AddComponentParameter(2, "FontWeight", TextFontWeight.Bold);
        }
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(child => child.AddContent(0, content)));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
