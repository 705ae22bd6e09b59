/*
 * Renders a confirmation card for a file job request and reports the user's choice to the parent
 * through two callbacks. The parent supplies display text, the file count, the request type and
 * loading flags as parameters. The component owns only the recreate toggle value and a busy flag.
 * Clicking Submit or Validate builds a FileDownloadJobRequest from the toggle and FileRequestType,
 * sets the busy flag, awaits the matching parent callback, then clears the flag and re-renders.
 * The markup is built by hand in BuildRenderTree, with a style block for the card class emitted
 * after it.
 */
#pragma warning disable 1591

using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls
{
#nullable enable
    public class FileRequestData : AlsalioControlComponentBase
    {
        /// <summary>
        /// Set while either handler awaits its callback. While true, the render replaces both
        /// action buttons with one disabled "Submitting" button, so a second click cannot start
        /// another request from this component.
        /// </summary>
        private bool _submittingJob = false;
        /// <summary>
        /// Backs the switch through Value and ValueChanged and is copied into every request the
        /// handlers build. It starts false and is never reset after a request, so a later click
        /// reuses the last choice.
        /// </summary>
        private bool _recreate = false;

        /// <summary>
        /// Both callbacks receive request objects built the same way. The parent can tell submit
        /// from validate only by which callback fires.
        /// </summary>
        [Parameter] public EventCallback<ViewModels.FileDownloadJobRequest> OnSubmitJob { get; set; }
        [Parameter] public EventCallback<ViewModels.FileDownloadJobRequest> OnValidateJob { get; set; }
        /// <summary>
        /// When false the switch is not rendered, and _recreate keeps its last value: false unless
        /// it was toggled while the switch was visible.
        /// </summary>
        [Parameter] public bool IsShowReCreateToggle { get; set; } = true;
        [Parameter] public string EstimateTime { get; set; } = string.Empty;
        [Parameter] public string ErrorMessage { get; set; } = string.Empty;
        /// <summary>
        /// Null hides the count line entirely, while 0 still renders "Number of files: 0".
        /// </summary>
        [Parameter] public int? TotalFileNumber { get; set; }
        /// <summary>
        /// Sent as DataType in each request. It does not change any rendered text; the heading says
        /// download for every value.
        /// </summary>
        [Parameter] public FileRequestType FileRequestType { get; set; } = FileRequestType.Download;
        /// <summary>
        /// These flags only disable and relabel their own button. They are separate from
        /// _submittingJob, so the parent controls this loading state independently of the handlers.
        /// </summary>
        [Parameter] public bool SubmitLoading { get; set; }
        [Parameter] public bool ValidateLoading { get; set; }

        /// <summary>
        /// Each integer passed to the builder is a fixed sequence number that the renderer uses to
        /// match frames between renders. Keep every number a unique literal that increases in
        /// source order. Each conditional branch has its own range, so flipping a condition is
        /// diffed as an insert or removal rather than as a changed frame.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "nem-data-card");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenElement(4, "div");
                card.AddAttribute(5, "style", "display: flex; justify-content: space-between;");

                card.OpenElement(6, "div");
                card.AddAttribute(7, "style", "display: flex");
                // Added as raw markup, so the renderer treats it as one opaque block instead of
                // diffing its attributes.
                card.AddMarkupContent(8, "<dotlottie-player src=\"https://lottie.host/837b3d3a-c8e4-480a-9e27-44c66460a0f5/aZroQjxqsh.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 150px; height: 150px\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>\r\n            ");

                card.OpenElement(9, "div");
                card.AddAttribute(10, "style", "margin-top: 16px; margin-left: 16px");

                card.OpenComponent<AlsalioText>(11);
                card.AddComponentParameter(12, "Typo", Typo.h3);
                card.AddComponentParameter(13, "FontWeight", (TextFontWeight?)TextFontWeight.Bolder);
                card.AddComponentParameter(14, "Color", Color.Primary);
                card.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Please confirm your download")));
                card.CloseComponent();
                card.AddMarkupContent(17, "\r\n                ");

                card.OpenComponent<AlsalioText>(18);
                card.AddComponentParameter(19, "Typo", Typo.body1);
                card.AddComponentParameter(20, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                card.AddComponentParameter(21, "Color", Color.Secondary);
                card.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "Select your download options. Once submitted, please allow us some time to process your request.")));
                card.CloseComponent();

                if (IsShowReCreateToggle)
                {
                    card.OpenComponent<MudSwitch<bool>>(24);
                    card.AddAttribute(25, "style", "margin-top: 5px");
                    card.AddComponentParameter(26, "Color", Color.Primary);
                    card.AddComponentParameter(27, "Label", "Recreate all existing files");
                    card.AddComponentParameter(28, "Value", _recreate);
                    // Writing the field in ValueChanged and passing it back as Value keeps the
                    // switch and _recreate in step. The callback's receiver is this component, so
                    // a toggle re-renders this card.
                    card.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _recreate = value));
                    card.CloseComponent();
                }

                card.OpenElement(30, "div");
                card.AddAttribute(31, "style", "margin: 16px 0");

                card.OpenElement(32, "div");
                if (TotalFileNumber is not null)
                {
                    card.OpenComponent<AlsalioText>(33);
                    card.AddComponentParameter(34, "Typo", Typo.subtitle2);
                    card.AddComponentParameter(35, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                    card.AddComponentParameter(36, "Style", "color: var(--mud-palette-text-secondary); ");
                    card.AddAttribute(37, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(38, "Number of files: ");
                        text.AddContent(39, TotalFileNumber);
                    }));
                    card.CloseComponent();
                }
                card.CloseElement();
                card.AddMarkupContent(40, "\r\n                    ");

                card.OpenElement(41, "div");
                card.AddAttribute(42, "style", "margin-top: 10px");
                // Busy branch: one disabled button is shown and the validate button is left out
                // entirely, so only one button appears until the handler clears the flag.
                if (_submittingJob)
                {
                    card.OpenComponent<MudButton>(43);
                    card.AddComponentParameter(44, "Disabled", true);
                    card.AddComponentParameter(45, "Variant", Variant.Filled);
                    card.AddComponentParameter(46, "Size", Size.Medium);
                    card.AddComponentParameter(47, "Color", Color.Primary);
                    card.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, "Submitting")));
                    card.CloseComponent();
                }
                else
                {
                    card.OpenComponent<MudButton>(50);
                    card.AddComponentParameter(51, "Disabled", SubmitLoading);
                    // The callback is created with this component as receiver, so the click is
                    // dispatched to HandleSubmit on this instance.
                    card.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSubmit));
                    card.AddComponentParameter(53, "Variant", Variant.Filled);
                    card.AddComponentParameter(54, "Size", Size.Medium);
                    card.AddComponentParameter(55, "Color", Color.Primary);
                    card.AddAttribute(56, "ChildContent", (RenderFragment)(button =>
                    {
                        // The label follows the parent's SubmitLoading flag. When it is true, the
                        // button shows the loading text and is also disabled by the Disabled
                        // parameter above.
                        if (SubmitLoading)
                        {
                            button.OpenComponent<AlsalioText>(57);
                            button.AddAttribute(58, "ChildContent", (RenderFragment)(text => text.AddContent(59, "Submiting")));
                            button.CloseComponent();
                        }
                        else
                        {
                            button.OpenComponent<AlsalioText>(60);
                            button.AddAttribute(61, "ChildContent", (RenderFragment)(text => text.AddContent(62, "Submit Job Request")));
                            button.CloseComponent();
                        }
                    }));
                    card.CloseComponent();
                    card.AddMarkupContent(63, "\r\n                            ");

                    card.OpenComponent<MudButton>(64);
                    card.AddComponentParameter(65, "Disabled", ValidateLoading);
                    card.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleValidate));
                    card.AddComponentParameter(67, "Variant", Variant.Text);
                    card.AddComponentParameter(68, "Size", Size.Medium);
                    card.AddComponentParameter(69, "Color", Color.Primary);
                    card.AddAttribute(70, "ChildContent", (RenderFragment)(button =>
                    {
                        if (ValidateLoading)
                        {
                            button.OpenComponent<AlsalioText>(71);
                            button.AddAttribute(72, "ChildContent", (RenderFragment)(text => text.AddContent(73, "Validating")));
                            button.CloseComponent();
                        }
                        else
                        {
                            button.OpenComponent<AlsalioText>(74);
                            button.AddAttribute(75, "ChildContent", (RenderFragment)(text => text.AddContent(76, "Validate Job Request")));
                            button.CloseComponent();
                        }
                    }));
                    card.CloseComponent();
                }
                card.CloseElement();

                // IsNullOrWhiteSpace means null, "" and "   " all hide the error line, unlike the
                // EstimateTime check further down.
                if (!string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    card.OpenElement(77, "div");
                    card.AddAttribute(78, "style", "margin-top: 10px");
                    card.OpenComponent<AlsalioText>(79);
                    card.AddComponentParameter(80, "Typo", Typo.body2);
                    card.AddComponentParameter(81, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                    card.AddComponentParameter(82, "Color", Color.Error);
                    card.AddAttribute(83, "ChildContent", (RenderFragment)(text => text.AddContent(84, ErrorMessage)));
                    card.CloseComponent();
                    card.CloseElement();
                }

                // These three closes end, in order, the options block, the text column and the
                // left flex row opened at the top of the card.
                card.CloseElement();
                card.CloseElement();
                card.CloseElement();
                card.AddMarkupContent(85, "\r\n        ");

                card.OpenElement(86, "div");
                // Compared only against string.Empty, with no whitespace check: "" hides the
                // estimate panel, but " " still renders it with a blank value above the label.
                if (EstimateTime != string.Empty)
                {
                    card.OpenElement(87, "div");
                    card.AddAttribute(88, "style", "background-color: white; padding: 15px; border-radius: 10px");
                    card.OpenComponent<AlsalioText>(89);
                    card.AddComponentParameter(90, "Typo", Typo.h2);
                    card.AddComponentParameter(91, "FontWeight", (TextFontWeight?)TextFontWeight.Bolder);
                    card.AddAttribute(92, "ChildContent", (RenderFragment)(text => text.AddContent(93, EstimateTime)));
                    card.CloseComponent();
                    card.CloseElement();
                    card.AddMarkupContent(94, "\r\n                ");

                    card.OpenElement(95, "div");
                    card.AddAttribute(96, "style", "text-align: center");
                    card.OpenComponent<AlsalioText>(97);
                    card.AddComponentParameter(98, "Typo", Typo.body1);
                    card.AddComponentParameter(99, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
                    card.AddAttribute(100, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(101, "\r\n                        Estimate time\r\n                    ")));
                    card.CloseComponent();
                    card.CloseElement();
                }
                card.CloseElement();

                card.CloseElement();
            }));
            builder.CloseComponent();
            // Emitted after the card on every render. It defines the nem-data-card class passed as
            // Class above; without it the card loses its padding, background and overflow
            // clipping.
            builder.AddMarkupContent(102, "\r\n\r\n");
            builder.AddMarkupContent(103, "<style>\r\n    .nem-data-card{\r\n        position: relative;\r\n        background-color: var(--mud-palette-background-grey);\r\n        padding: 12px;\r\n        overflow: hidden;\r\n    }\r\n</style>");
        }

        private async Task HandleSubmit()
        {
            // The disabled button can only appear if a render happens while the await below is
            // pending. A callback that completes at once clears the flag before the user sees it.
            _submittingJob = true;
            // The request is built fresh on each click from the current toggle and
            // FileRequestType, so later changes to either do not affect a request already sent.
            await OnSubmitJob.InvokeAsync(new ViewModels.FileDownloadJobRequest()
            {
                    Recreate = _recreate,
                    DataType = FileRequestType
                }
            );
            // Cleared only after the callback's task completes. StateHasChanged then re-renders
            // the normal submit and validate buttons.
            _submittingJob = false;
            StateHasChanged();
        }
        
        private async Task HandleValidate()
        {
            // Validation reuses the same busy flag, so while its callback is pending both buttons
            // are replaced by the single disabled "Submitting" button, not by the "Validating"
            // label. That label is driven by ValidateLoading instead.
            _submittingJob = true;
            await OnValidateJob.InvokeAsync(new ViewModels.FileDownloadJobRequest()
            {
                    Recreate = _recreate,
                    DataType = FileRequestType
                }
            );
            // Same clean-up order as HandleSubmit: clear the flag first, then request a render so
            // the two buttons return.
            _submittingJob = false;
            StateHasChanged();
        }

    }
#nullable disable
}
#pragma warning restore 1591
