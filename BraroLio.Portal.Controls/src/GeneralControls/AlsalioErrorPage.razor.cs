/*
 * Renders a full-width error screen: a dark container with an error image in its bottom-right
 * corner, then an item whose text is chosen from ErrorMessage, an optional home button and any
 * ChildContent, then an inline style block that defines the container and image classes. Five
 * known values of ErrorMessage, matched without regard to case, select fixed wording. Any other
 * non-empty value is shown as written, with ErrorDescription beneath it, and an empty value gives
 * a generic heading. FullScreen only changes the container height. The button forces a full reload
 * of the root address through the injected NavigationManager.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// Builds its markup by hand in BuildRenderTree. Every render re-reads all parameters, so changing
/// any of them after the first render switches the text, height or button on the next render.
/// </summary>
public class AlsalioErrorPage : ComponentBase
{
    /// <summary>
    /// Rendered last inside the text item, after the message block and the optional button. When it
    /// is null, nothing extra is added.
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }
    /// <summary>
    /// Lower-cased and compared with tokenexpired, invalidtoken, accessdenied, invalidorg and
    /// badtenant. On a match, fixed sentences are shown and this value itself is not displayed. Any
    /// other text is displayed unchanged. Null or empty falls back to "Oops. Something went
    /// wrong.".
    /// </summary>
    [Parameter] public string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Read only in the default branch, for an ErrorMessage that is not one of the five known
    /// values. With a known value or an empty ErrorMessage it is never shown.
    /// </summary>
    [Parameter] public string ErrorDescription { get; set; } = string.Empty;
    /// <summary>
    /// True fills the viewport height. False subtracts the MudBlazor app bar height variable, so
    /// the page fits below an app bar.
    /// </summary>
    [Parameter] public bool FullScreen { get; set; } = true;
    /// <summary>
    /// Controls only whether the button is rendered; the message block does not depend on it.
    /// </summary>
    [Parameter] public bool EnableHomeButton { get; set; } = true;

    /// <summary>
    /// The click handler reaches this through a null-conditional call, so while it is null a click
    /// does nothing.
    /// </summary>
    [Inject] private NavigationManager? Navigation { get; set; }
    /// <summary>
    /// Sequence numbers are literal constants tied to each call site, so the renderer can match
    /// frames between renders. They must stay unique within a builder and unchanged when code is
    /// edited, or diffing will misplace or rebuild elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "error_container");
        // For example, FullScreen = false produces "height:calc(100vh -
        // var(--mud-appbar-height))".
        __builder.AddAttribute(2, "style", $"height:{(FullScreen ? "100vh" : "calc(100vh - var(--mud-appbar-height))")}");
        // The error-img class from the style block makes the image absolute at right 0 and bottom
        // 0 with half the height. It is anchored to the container because error_container sets
        // position: relative.
        __builder.OpenComponent<global::MudBlazor.MudImage>(3);
        __builder.AddComponentParameter(4, "Class", "error-img");
        __builder.AddComponentParameter(5, "Src", "img/Portal/Error.svg");
        __builder.CloseComponent();
        __builder.AddMarkupContent(6, "\r\n    ");
        __builder.OpenComponent<global::MudBlazor.MudItem>(7);
        // Percentage padding shifts the text block away from the top-left corner. Padding
        // percentages resolve against the container's width.
        __builder.AddComponentParameter(8, "Style", "padding-top:10%; padding-left:10%");
        // This fragment runs on each render of the item, so the branch chosen below always
        // reflects the current ErrorMessage. Its numbering continues past the outer builder's
        // numbers, which keeps every sequence in the method distinct.
        __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            // A null or empty message skips the switch entirely and reaches the generic heading in
            // the else branch.
            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                // ToLower makes the match case-insensitive. For example, "TokenExpired" and
                // "TOKENEXPIRED" both become "tokenexpired" and select the first case. The default
                // branch still shows the unlowered ErrorMessage.
                switch (ErrorMessage.ToLower())
                {
                    // Shows two fixed paragraphs, subtitle1 then subtitle2, with no heading.
                    case "tokenexpired":
                        __builder2.OpenComponent<global::MudBlazor.MudText>(10);
                        __builder2.AddComponentParameter(11, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(12, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(14, "We're sorry, but it appears that the link you have clicked on has expired. This can happen because the link is valid only for a limited time.");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(15, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(16);
                        __builder2.AddComponentParameter(17, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(18, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(20, "We apologize for any inconvenience this may have caused. If you have any questions or concerns, please contact our support team for further assistance. Thank you for your understanding.");
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                    // Same two-paragraph layout as the expired case, with wording about an invalid
                    // or already-used link.
                    case "invalidtoken":
                        __builder2.OpenComponent<global::MudBlazor.MudText>(21);
                        __builder2.AddComponentParameter(22, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(23, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(25, "Sorry, but the link you are trying to access seems to be invalid or no longer exists. This could be because the link has been previously used.");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(26, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(27);
                        __builder2.AddComponentParameter(28, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(29, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(31, "We apologize for any inconvenience this may have caused. If you believe that this is an error or if you have any questions, please contact our support team for assistance. Thank you for your understanding.");
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                    // This case and the next two add an h3 heading above the two paragraphs. Its
                    // style has no top margin, unlike the paragraphs.
                    case "accessdenied":
                        __builder2.OpenComponent<global::MudBlazor.MudText>(32);
                        __builder2.AddComponentParameter(33, "Typo", global::MudBlazor.Typo.h3);
                        __builder2.AddComponentParameter(34, "Style", "color:white;");
                        __builder2.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(36, "Access Denied");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(37, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(38);
                        __builder2.AddComponentParameter(39, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(40, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(41, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(42, "We're sorry, but you do not have the necessary permissions to access this page.");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(43, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(44);
                        __builder2.AddComponentParameter(45, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(46, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(47, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            // Added as markup rather than as text, so the string goes into the DOM
                            // as HTML without encoding. Its surrounding line breaks and
                            // indentation become part of the content.
                            __builder4.AddMarkupContent(48, "\r\n                            We apologize for any inconvenience this may have caused. If you believe that this is an error or if you have any questions, please contact our support team for assistance. Thank you for your understanding.\r\n                        ");
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                    // Reuses the permission wording from the access-denied case under its own
                    // heading.
                    case "invalidorg":
                        __builder2.OpenComponent<global::MudBlazor.MudText>(49);
                        __builder2.AddComponentParameter(50, "Typo", global::MudBlazor.Typo.h3);
                        __builder2.AddComponentParameter(51, "Style", "color:white;");
                        __builder2.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(53, "Invalid Org");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(54, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(55);
                        __builder2.AddComponentParameter(56, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(57, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(58, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(59, "We're sorry, but you do not have the necessary permissions to access this page.");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(60, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(61);
                        __builder2.AddComponentParameter(62, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(63, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(65, "We apologize for any inconvenience this may have caused. If you believe that this is an error or if you have any questions, please contact our support team for assistance. Thank you for your understanding.");
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                    // Pairs its heading with the invalid-link wording from the invalidtoken case.
                    case "badtenant":
                        __builder2.OpenComponent<global::MudBlazor.MudText>(66);
                        __builder2.AddComponentParameter(67, "Typo", global::MudBlazor.Typo.h3);
                        __builder2.AddComponentParameter(68, "Style", "color:white;");
                        __builder2.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(70, "Bad Tenant");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(71, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(72);
                        __builder2.AddComponentParameter(73, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(74, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(76, "Sorry, but the link you are trying to access seems to be invalid or no longer exists. This could be because the link has been previously used.");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(77, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(78);
                        __builder2.AddComponentParameter(79, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(80, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(81, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(82, "We apologize for any inconvenience this may have caused. If you believe that this is an error or if you have any questions, please contact our support team for assistance. Thank you for your understanding.");
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                    // Reached by any non-empty message not listed above. AddContent treats both
                    // ErrorMessage and ErrorDescription as text, so they are HTML-encoded. An
                    // empty ErrorDescription still renders an empty subtitle2 paragraph.
                    default:
                        __builder2.OpenComponent<global::MudBlazor.MudText>(83);
                        __builder2.AddComponentParameter(84, "Typo", global::MudBlazor.Typo.subtitle1);
                        __builder2.AddComponentParameter(85, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(86, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(87, ErrorMessage);
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(88, "\r\n                        ");
                        __builder2.OpenComponent<global::MudBlazor.MudText>(89);
                        __builder2.AddComponentParameter(90, "Typo", global::MudBlazor.Typo.subtitle2);
                        __builder2.AddComponentParameter(91, "Style", "color:white; margin-top:20px;");
                        __builder2.AddAttribute(92, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                            __builder4.AddContent(93, ErrorDescription);
                        }
                        ));
                        __builder2.CloseComponent();
                        break;
                }
            }
            else
            {
                // Uses a larger h2 heading than the h3 used by the named cases, with a fixed
                // subtitle below it.
                __builder2.OpenComponent<global::MudBlazor.MudText>(94);
                __builder2.AddComponentParameter(95, "Typo", global::MudBlazor.Typo.h2);
                __builder2.AddComponentParameter(96, "Style", "color:white;");
                __builder2.AddAttribute(97, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(98, "Oops. Something went wrong.");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(99, "\r\n            ");
                __builder2.OpenComponent<global::MudBlazor.MudText>(100);
                __builder2.AddComponentParameter(101, "Typo", global::MudBlazor.Typo.subtitle1);
                __builder2.AddComponentParameter(102, "Style", "color:white; margin-top:20px;");
                __builder2.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddContent(104, "Unexpected error occured!");
                }
                ));
                __builder2.CloseComponent();
            }
        
            // Evaluated after the message block whichever branch ran, so the button sits below the
            // text.
            if (EnableHomeButton)
            {
                __builder2.OpenComponent<global::MudBlazor.MudButton>(105);
                __builder2.AddComponentParameter(106, "Style", "margin-top:50px");
                __builder2.AddComponentParameter(107, "Variant", global::MudBlazor.Variant.Filled);
                // EndIcon receives SVG path markup as a string, which MudButton renders as the
                // icon after the label.
                __builder2.AddComponentParameter(108, "EndIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 20v-6h4v6h5v-8h3L12 3 2 12h3v8z\"/>");
                __builder2.AddComponentParameter(109, "Color", global::MudBlazor.Color.Primary);
                // The second argument, true, forces a full page load of "/" instead of client-side
                // navigation, so the application starts again from a fresh load.
                __builder2.AddComponentParameter(110, "OnClick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object?)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>((e) => Navigation?.NavigateTo("/", true))));
                __builder2.AddAttribute(111, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                    __builder4.AddMarkupContent(112, "\r\n                Go to Home\r\n            ");
                }
                ));
                __builder2.CloseComponent();
            }
        
            // Appended after the button, so a caller's extra content appears at the very end of
            // the text block.
            if (ChildContent != null)
            {
                __builder2.AddContent(113, ChildContent);
            }
        }
        ));
        // Closes the MudItem before the outer div. Reversing these two calls would leave the
        // builder's open and close frames unbalanced.
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(114, "\r\n");
        // Emitted on every render, after the container. It supplies the container's background
        // colour and centring and the image's absolute placement used above.
        __builder.AddMarkupContent(115, "<style>\r\n    .error_container {\r\n        width: 100%;\r\n        justify-content: center;\r\n        background-color: #2c365d;\r\n        position: relative;\r\n    }\r\n\r\n    .error-img {\r\n        height: 50%;\r\n        position: absolute;\r\n        right: 0px;\r\n        bottom: 0px\r\n    }\r\n</style>");
    }
}
