/*
 * Shows either a single label with its value or a table of keyed values, with the text size chosen
 * from Size. With Table set, each DataDictionary entry becomes a row. The row header is the key
 * split into words, and the cell is a link or plain text. Otherwise Label is rendered bold, with
 * Value and ValueContent inline after it. Both modes share the typography that OnInitialized fixes
 * once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Model.Enums;
using System.Text.RegularExpressions;

namespace BraroLio.Portal.Controls
{
    public class AlsalioLabelValuePair : ComponentBase
    {
        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public string Value { get; set; } = string.Empty;

        [Parameter]
        public RenderFragment ValueContent { get; set; }

        [Parameter]
        public bool Table { get; set; }

        [Parameter]
        public Size Size { get; set; } = Size.Medium;

        /// <summary>
        /// The key becomes the row header; Item1 is the shown value, and Item2 is an optional link
        /// target.
        /// </summary>
        [Parameter]
        public Dictionary<string, (string, string)> DataDictionary { get; set; } = new ();

        /// <summary>
        /// Set only in OnInitialized, so a later change to Size does not restyle the component.
        /// </summary>
        private Typo _typo = Typo.body1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "margin: 3px 0");

            if (Table)
            {
                builder.OpenElement(2, "table");
                builder.AddAttribute(3, "style", "text-align:left");

                foreach (var item in DataDictionary)
                {
                    builder.OpenElement(4, "tr");

                    builder.OpenElement(5, "th");
                    builder.OpenComponent<AlsalioText>(6);
                    builder.AddComponentParameter(7, "Typo", _typo);
                    builder.AddComponentParameter(8, "FontWeight", TextFontWeight.Bold);
                    builder.AddComponentParameter(9, "Inline", true);
                    builder.AddAttribute(10, "ChildContent", (RenderFragment)(keyBuilder =>
                    {
                        // Keys are split into words for display; "InvoiceDate" shows as "Invoice
                        // Date : ".
                        keyBuilder.AddContent(11, FormatString(item.Key));
                        keyBuilder.AddContent(12, " : ");
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(14, "td");
                    // A non-empty Item2 turns the value into a link with Item1 as its text.
                    if (!string.IsNullOrEmpty(item.Value.Item2))
                    {
                        builder.OpenComponent<MudLink>(15);
                        // Links stay at body1 whatever Size is.
                        builder.AddComponentParameter(16, "Typo", Typo.body1);
                        builder.AddComponentParameter(17, "Href", item.Value.Item2);
                        builder.AddAttribute(18, "ChildContent", (RenderFragment)(linkBuilder =>
                            linkBuilder.AddContent(19, item.Value.Item1)));
                        builder.CloseComponent();
                    }
                    else
                    {
                        builder.OpenComponent<AlsalioText>(20);
                        builder.AddComponentParameter(21, "Typo", _typo);
                        builder.AddComponentParameter(22, "FontWeight", TextFontWeight.Regular);
                        builder.AddComponentParameter(23, "Inline", true);
                        builder.AddAttribute(24, "ChildContent", (RenderFragment)(valueBuilder =>
                            valueBuilder.AddContent(25, item.Value.Item1)));
                        builder.CloseComponent();
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<AlsalioText>(26);
                builder.AddComponentParameter(27, "Typo", _typo);
                builder.AddComponentParameter(28, "FontWeight", TextFontWeight.Bold);
                builder.AddComponentParameter(29, "Style", "display:flex;");
                builder.AddComponentParameter(30, "Align", Align.Start);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(labelBuilder =>
                {
                    labelBuilder.AddContent(32, Label);

                    // A blank or whitespace-only Value is left out entirely, while ValueContent
                    // can still follow.
                    if (!string.IsNullOrWhiteSpace(Value))
                    {
                        labelBuilder.OpenComponent<AlsalioText>(33);
                        labelBuilder.AddComponentParameter(34, "Typo", _typo);
                        labelBuilder.AddComponentParameter(35, "FontWeight", TextFontWeight.Regular);
                        labelBuilder.AddComponentParameter(36, "Class", "ml-2");
                        labelBuilder.AddComponentParameter(37, "Inline", true);
                        labelBuilder.AddAttribute(38, "ChildContent", (RenderFragment)(valueBuilder =>
                            valueBuilder.AddContent(39, Value)));
                        labelBuilder.CloseComponent();
                    }

                    if (ValueContent != null)
                    {
                        // Custom content goes after the value inside the same bold flex label, so
                        // both can appear together.
                        labelBuilder.AddContent(40, ValueContent);
                    }
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Large maps to h6, Medium to body1 and Small to body2; any other Size keeps the body1
            // default.
            _typo = Size switch
            {
                Size.Large => Typo.h6,
                Size.Medium => Typo.body1,
                Size.Small => Typo.body2,
                _ => _typo
            };

            base.OnInitialized();
        }

        /// <summary>
        /// Splits before every uppercase letter or digit, trims the pieces, drops empty ones and
        /// joins the rest with single spaces.
        /// </summary>
        private string FormatString(string input)
        {
            {
                // The lookahead keeps each capital with its word. "Total2024Amount" splits into
                // "", "Total", "2", "0", "2", "4", "Amount"; after the empty piece is dropped this
                // gives "Total 2 0 2 4 Amount". Likewise "USD" becomes "U S D".
                var words = Regex.Split(input, "(?=[A-Z0-9])")
                    .Select(word => word.Trim())
                    .Where(word => !string.IsNullOrEmpty(word));

                return string.Join(" ", words);
            }
        }
    }
}
