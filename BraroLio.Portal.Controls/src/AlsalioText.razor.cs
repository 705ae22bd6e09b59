/*
 * Renders a MudText whose inline style is assembled from a free-form Style string plus an optional
 * font weight and theme color. OnParametersSet recomputes the cached _style on every parameter
 * update. BuildRenderTree then passes that cached value, never Style itself, to MudText along with
 * the typography, alignment and class settings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using MudBlazor.Utilities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls
{
    public class AlsalioText : AlsalioControlComponentBase
    {
        /// <summary>
        /// Combined style handed to MudText; it stays empty until the first OnParametersSet.
        /// </summary>
        private string _style = string.Empty;

        /// <summary>
        /// Style is rebuilt in OnParametersSet, so later changes to Style, FontWeight or
        /// ThemeColor are reflected in _style.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Color", Color);
            builder.AddComponentParameter(2, "Style", _style);
            builder.AddComponentParameter(3, "Typo", Typo);
            builder.AddComponentParameter(4, "Class", Class);
            builder.AddComponentParameter(5, "Inline", Inline);
            builder.AddComponentParameter(6, "Align", Align);
            // The inner fragment is always supplied, so MudText gets empty content rather than
            // none when ChildContent is null.
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
            {
                if (ChildContent != null)
                {
                    content.AddContent(8, ChildContent);
                }
            }));
            builder.CloseComponent();
        }

        [Parameter]
        public string Style { get; set; }
        /// <summary>
        /// Child content of component.
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// The color of the component. It supports the theme colors.
        /// </summary>
        [Parameter]
        public Color Color { get; set; }

        [Parameter]
        public bool Inline { get; set; } = false;
        /// <summary>
        /// <para>
        /// The alignment of the text.
        /// default is Inherit
        /// </para>
        /// </summary>
        [Parameter]
        public Align Align { get; set; } = Align.Inherit;

        [Parameter]
        public TextFontWeight? FontWeight { get; set; } = null;


        [Parameter]
        public MudColor? ThemeColor { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public Typo Typo { get; set; } = Typo.body1;

        protected override void OnParametersSet()
        {
            // Order matters: the caller's style comes first and is made to end with a semicolon
            // before the extra declarations are appended; for example, Style "margin:0" with
            // FontWeight Bold gives "margin:0;font-weight:700;".
            _style = PrefixStyle(Style);
            if (FontWeight != null)
            {
                var fontWeight = $"font-weight:{GetFontWeight()};";
                _style += fontWeight;
            }
            if (ThemeColor != null)
            {
                // ThemeColor is written through its string form, so the emitted CSS value is
                // whatever MudColor produces when converted to text.
                var color = $"color:{ThemeColor};";
                _style += color;
            }
            base.OnParametersSet();
        }

        private string GetFontWeight()
        {
            // Maps the weight names to CSS numeric weights; any value outside the listed cases
            // falls back to 400, the regular weight.
            return FontWeight switch
            {
                TextFontWeight.Light => "300",
                TextFontWeight.Regular => "400",
                TextFontWeight.Medium => "500",
                TextFontWeight.SemiBold => "600",
                TextFontWeight.Bold => "700",
                TextFontWeight.ExtraBold => "800",
                _ => "400"
            };
        }

        /// <summary>
        /// Null or whitespace-only input becomes empty, and other input gains a trailing semicolon
        /// if it lacks one, so appended declarations stay separate: "color:red" becomes
        /// "color:red;", while "a;" stays as is.
        /// </summary>
        private string PrefixStyle(string style)
        {
            style = string.IsNullOrWhiteSpace(style) ? string.Empty : style;

            if (!string.IsNullOrWhiteSpace(style) && !style.EndsWith(";"))
            {
                style += ";";
            }

            return style;
        }

    }
}
