/*
 * Draws a looping bar-chart loading animation as an inline SVG. BuildRenderTree writes the svg
 * element with a fixed 0 to 100 viewBox and inserts a constant block of animated rectangles as raw
 * markup. Width and Height set the pixel size and fall back to 197 pixels each, and Style passes
 * CSS straight through. The chart dialog uses it, sized by CSS, while its chart data is loading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;

namespace BraroLio.Portal.Controls.GeneralControls;

public class AlsalioChartLoader : ComponentBase
{
    /// <summary>
    /// The group is rotated 180 degrees about the viewBox centre (50,50), which maps y to 100 minus
    /// y, so a rect at y=15 with height h ends up spanning from 85−h to 85 and grows upward from a
    /// shared baseline. The seven bars sit 15 units apart with width 10 and cover x 0 to 100. Each
    /// cycles its height through 50, 70, 30, 50 over one second, and the different negative begin
    /// offsets start each bar partway through the cycle, so they move out of step.
    /// </summary>
    private const string BarsMarkup =
        "<g transform=\"rotate(180 50 50)\">" +
        "<rect x=\"0\" y=\"15\" width=\"10\" height=\"40\" fill=\"#dce4eb\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-0.2s\"></animate></rect>\r\n        " +
        "<rect x=\"15\" y=\"15\" width=\"10\" height=\"40\" fill=\"#dce4eb\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-0.4s\"></animate></rect>\r\n        " +
        "<rect x=\"30\" y=\"15\" width=\"10\" height=\"40\" fill=\"#85a2b6\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-0.2s\"></animate></rect>\r\n        " +
        "<rect x=\"45\" y=\"15\" width=\"10\" height=\"40\" fill=\"#bbcedd\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-0.6s\"></animate></rect>\r\n        " +
        "<rect x=\"60\" y=\"15\" width=\"10\" height=\"40\" fill=\"#dce4eb\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-1s\"></animate></rect>\r\n        " +
        "<rect x=\"75\" y=\"15\" width=\"10\" height=\"40\" fill=\"#85a2b6\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-1.2s\"></animate></rect>\r\n        " +
        "<rect x=\"90\" y=\"15\" width=\"10\" height=\"40\" fill=\"#dce4eb\"><animate attributeName=\"height\" values=\"50;70;30;50\" keyTimes=\"0;0.33;0.66;1\" dur=\"1s\" repeatCount=\"indefinite\" calcMode=\"spline\" keySplines=\"0.5 0 0.5 1;0.5 0 0.5 1;0.5 0 0.5 1\" begin=\"-1.4s\"></animate></rect>" +
        "</g>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "xmlns", "http://www.w3.org/2000/svg");
        builder.AddAttribute(2, "xmlns:xlink", "http://www.w3.org/1999/xlink");
        builder.AddAttribute(3, "style", Style);
        // Concatenating the nullable int gives, for example, "120px" for 120, and the ternary
        // supplies "197px" when no value was set.
        builder.AddAttribute(4, "width", Width.HasValue ? Width + "px" : "197px");
        builder.AddAttribute(5, "height", Height.HasValue ? Height + "px" : "197px");
        // The viewBox matches the 0 to 100 coordinates used in the markup, and xMidYMid keeps the
        // drawing centred without distortion when width and height differ.
        builder.AddAttribute(6, "viewBox", "0 0 100 100");
        builder.AddAttribute(7, "preserveAspectRatio", "xMidYMid");
        builder.AddMarkupContent(8, BarsMarkup);
        builder.CloseElement();
    }

    /// <summary>
    /// Height of the svg in pixels. Default value is 197
    /// </summary>
    [Parameter]
    [Category("Appearance")]
    public int? Height { get; set; }

    /// <summary>
    /// Width of the svg in pixels. Default value is 197
    /// </summary>
    [Parameter]
    [Category("Appearance")]
    public int? Width { get; set; }

    /// <summary>
    /// Style of the svg
    /// </summary>
    [Parameter]
    public string Style { get; set; }
}
