/*
 * Two Blazor components build a file-preparation card by hand with RenderTreeBuilder:
 * FilePreparing shows progress while files are prepared, and FilePrepareComplete shows the
 * finished state with a download link. FilePreparing takes its percentage from CompletedPercentage
 * when the parent supplies it, and otherwise from _progressValue, which OnParametersSet derives
 * from the file counts before each render. FilePrepareComplete awaits a cascaded Task<OrgService>
 * once in OnInitializedAsync and keeps the result. When the link is clicked, DownloadFileRequest
 * uses that service with DownloadToken to fetch a stream and passes it to a JavaScript function
 * along with FileName. A click only reaches the API when that initialization has completed with a
 * provider present.
 */
using System;
using System.Threading.Tasks;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BraroLio.Portal.Controls.General;
using Task = System.Threading.Tasks.Task;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// FilePreparing component
    /// </summary>
    public class FilePreparing : AlsalioControlComponentBase
    {
        /// <summary>
        /// Fallback completion percentage, rounded to a whole number. It stays 0 until
        /// OnParametersSet first sees both counts with a non-zero total, and it is read only when
        /// CompletedPercentage is null.
        /// </summary>
        private int _progressValue;
        /// <summary>
        /// Total file number it counts, not the file size, only the number of files.
        /// </summary>
        [Parameter] public int? TotalFileNumber { get; set; }

        /// <summary>
        /// Remaining file number it counts, not the file size, only the number of files.
        /// </summary>
        [Parameter] public int? RemainingFileNumber { get; set; }

        /// <summary>
        /// Completed file number it counts, not the file size, only the number of files.
        /// </summary>
        [Parameter] public int? CompletedFileNumber { get; set; }

        [Parameter] public string TrackingUrl { get; set; } = string.Empty;

        /// <summary>
        /// On cancel callback
        /// </summary>
        [Parameter] public EventCallback OnCancel { get; set; }

        /// <summary>
        /// On copy url callback
        /// </summary>
        [Parameter] public EventCallback<string> CopyUrl { get; set; }

        /// <summary>
        /// Remaining time, as display text.
        /// </summary>
        [Parameter] public string RemainingTime { get; set; } = string.Empty;

        /// <summary>
        /// Completed percentage
        /// </summary>
        [Parameter] public double? CompletedPercentage { get; set; }

        /// <summary>
        /// Each builder call carries a fixed sequence number that Blazor's diff uses to match
        /// frames between renders. The numbers must stay constant and increasing within the method,
        /// and conditional blocks keep their own numbers so showing or hiding them does not shift
        /// the frames around them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The card uses the nem-data-card class, whose rules come from the style block emitted
            // after the component closes.
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "nem-data-card");
            builder.AddComponentParameter(2, "Elevation", 0);
            // MudPaper renders this fragment as its content, so every element below is written
            // through the inner builder and not the outer one.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                // The top row spreads its two children apart: the animation and heading column on
                // the left, and the remaining-time box on the right.
                paper.OpenElement(4, "div");
                paper.AddAttribute(5, "style", "display: flex; justify-content: space-between");

                paper.OpenElement(6, "div");
                paper.AddAttribute(7, "style", "display: flex");
                // Markup content is inserted as raw HTML without encoding. The animation is a
                // custom element that displays only if the page defines it.
                paper.AddMarkupContent(8, "<dotlottie-player src=\"https://lottie.host/60dab85f-7901-43bc-b54a-b1d7d83ce5ae/Nm7CCb3la1.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 150px; height: 150px\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>\r\n            ");
                paper.OpenElement(9, "div");
                paper.AddAttribute(10, "style", " margin-top: 16px; margin-left: 16px");

                paper.OpenComponent<AlsalioText>(11);
                paper.AddComponentParameter(12, "Typo", Typo.h3);
                paper.AddComponentParameter(13, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
                paper.AddComponentParameter(14, "Color", Color.Primary);
                paper.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "We are preparing your files")));
                paper.CloseComponent();
                paper.AddMarkupContent(17, "\r\n                ");

                paper.OpenComponent<AlsalioText>(18);
                paper.AddComponentParameter(19, "Typo", Typo.body1);
                paper.AddComponentParameter(20, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                paper.AddComponentParameter(21, "Color", Color.Secondary);
                paper.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "This process may take a few minutes to complete, thank you for your patience.")));
                paper.CloseComponent();

                // The first close ends the heading text column and the second ends the
                // animation-and-text flex group.
                paper.CloseElement();
                paper.CloseElement();

                // The check is an exact string comparison. With the default empty string the box
                // still renders, just with no time text, and it disappears only for the literal
                // text "0 sec".
                if (RemainingTime != "0 sec")
                {
                    paper.OpenElement(24, "div");
                    paper.OpenElement(25, "div");
                    paper.AddAttribute(26, "style", "background-color: white; padding: 15px; border-radius: 10px");
                    paper.OpenComponent<AlsalioText>(27);
                    paper.AddComponentParameter(28, "Typo", Typo.h2);
                    paper.AddComponentParameter(29, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
                    // RemainingTime is added as text content, so it is encoded and shown exactly
                    // as the parent formatted it.
                    paper.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, RemainingTime)));
                    paper.CloseComponent();
                    paper.CloseElement();
                    paper.AddMarkupContent(32, "\r\n                ");
                    paper.OpenElement(33, "div");
                    paper.OpenComponent<AlsalioText>(34);
                    paper.AddComponentParameter(35, "Typo", Typo.body1);
                    paper.AddComponentParameter(36, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                    paper.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(38, "\r\n                        Time remaining\r\n                    ")));
                    paper.CloseComponent();
                    paper.CloseElement();
                    paper.CloseElement();
                }

                // Closes the top row, so the box above sits inside it as its second child.
                paper.CloseElement();
                paper.AddMarkupContent(39, "\r\n    ");

                // The lower section stacks the item count, the percentage line, and then the bar
                // with the cancel button beside it.
                paper.OpenElement(40, "div");
                paper.OpenElement(41, "div");
                paper.AddAttribute(42, "style", "display: block");

                // Both counts are needed here. For example, 3 remaining of 12 renders "Remaining
                // items: 3/12".
                if (TotalFileNumber.HasValue && RemainingFileNumber.HasValue)
                {
                    paper.OpenElement(43, "div");
                    paper.OpenComponent<AlsalioText>(44);
                    paper.AddComponentParameter(45, "Typo", Typo.subtitle2);
                    paper.AddComponentParameter(46, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                    paper.AddComponentParameter(47, "Style", "color: var(--mud-palette-text-secondary); ");
                    paper.AddAttribute(48, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(49, "Remaining items: ");
                        text.AddContent(50, RemainingFileNumber);
                        text.AddContent(51, "/");
                        text.AddContent(52, TotalFileNumber);
                    }));
                    paper.CloseComponent();
                    paper.CloseElement();
                }

                // This line's visibility depends on CompletedFileNumber, but the number it shows
                // comes from CompletedPercentage or _progressValue, never from
                // CompletedFileNumber.
                if (CompletedFileNumber.HasValue)
                {
                    paper.OpenElement(53, "div");
                    paper.OpenComponent<AlsalioText>(54);
                    paper.AddComponentParameter(55, "Typo", Typo.subtitle2);
                    paper.AddComponentParameter(56, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                    paper.AddComponentParameter(57, "Style", "color: var(--mud-palette-text-secondary); ");
                    // Math.Ceiling rounds a supplied percentage up, so 42.1 shows as "43%
                    // Completed". Without one, the whole-number _progressValue is shown, for
                    // example 75 for 3 remaining of 12.
                    paper.AddAttribute(58, "ChildContent", (RenderFragment)(text =>
                        text.AddContent(59, $"{(!CompletedPercentage.HasValue ? _progressValue : Math.Ceiling(CompletedPercentage.Value))}% Completed")));
                    paper.CloseComponent();
                    paper.CloseElement();
                }

                paper.OpenElement(60, "div");
                paper.AddAttribute(61, "style", "display: flex");
                paper.OpenComponent<MudProgressLinear>(62);
                paper.AddComponentParameter(63, "Style", "margin-right:20px;margin-top: 10px");
                paper.AddComponentParameter(64, "Rounded", true);
                paper.AddComponentParameter(65, "Color", Color.Primary);
                paper.AddComponentParameter(66, "Size", Size.Large);
                // The bar receives the raw value, and the int fallback is widened to double. With
                // 42.1 supplied, the bar sits at 42.1 while the text reads 43, on
                // MudProgressLinear's default 0 to 100 range.
                paper.AddComponentParameter(67, "Value", CompletedPercentage ?? _progressValue);
                paper.CloseComponent();
                paper.AddMarkupContent(68, "\r\n                ");

                paper.OpenElement(69, "div");
                paper.AddAttribute(70, "style", "padding-bottom: 10px");
                paper.OpenComponent<MudButton>(71);
                // Creating the callback with this as receiver makes the component re-render after
                // the parent's OnCancel handler finishes.
                paper.AddComponentParameter(72, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
                paper.AddComponentParameter(73, "Variant", Variant.Text);
                paper.AddComponentParameter(74, "Size", Size.Medium);
                paper.AddComponentParameter(75, "Color", Color.Error);
                paper.AddAttribute(76, "ChildContent", (RenderFragment)(button => button.AddContent(77, "Cancel")));
                paper.CloseComponent();
                paper.CloseElement();

                // These closes end the bar-and-button row, the block container and the lower
                // section, in that order.
                paper.CloseElement();
                paper.CloseElement();
                paper.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(78, "\r\n\r\n");
            // The same style block is emitted on every render, and FilePrepareComplete emits
            // identical rules, so either component alone is enough to style the card.
            builder.AddMarkupContent(79, "<style>\r\n    .nem-data-card{\r\n        position: relative;\r\n        background-color: var(--mud-palette-background-grey);\r\n        padding: 12px;\r\n        overflow: hidden;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// This runs after every parameter update from the parent, so _progressValue follows the
        /// latest counts before BuildRenderTree reads it.
        /// </summary>
        protected override void OnParametersSet()
        {
            Console.WriteLine("RemainingTime : " + RemainingTime);
            if (TotalFileNumber != null && RemainingFileNumber != null && TotalFileNumber != 0)
            {
                // Rounded to the nearest whole percent of completed over total files; for example
                // 3 remaining of 12 gives 75. It runs only when both counts are set and the total
                // is non-zero, so a zero total never divides, and otherwise the last computed
                // value stays in place.
                _progressValue = (int)Math.Round((double)(TotalFileNumber.Value - RemainingFileNumber.Value) / TotalFileNumber.Value * 100);
            }

            // The base call comes after the fallback percentage is recomputed, so the new value is
            // already in place when the base method runs.
            base.OnParametersSet();
        }
    }
}

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// Renders the completed state of the same card: a fixed heading, a download link with the file
    /// name, a success icon and a full progress bar, with no cancel button.
    /// </summary>
    public class FilePrepareComplete : AlsalioControlComponentBase
    {
        /// <summary>
        /// Assigned only in OnInitializedAsync. It stays null when no OrgServiceProvider is
        /// cascaded, and also until the awaited task completes.
        /// </summary>
        private OrgService? _orgService;
        [Parameter] public int? TotalFileNumber { get; set; }
        [Parameter] public int? FileRequestDownloadId { get; set; }
        [Parameter] public string FileName { get; set; } = string.Empty;
        /// <summary>
        /// The token passed to the download API. An empty or whitespace value makes the link do
        /// nothing.
        /// </summary>
        [Parameter] public string DownloadToken { get; set; } = string.Empty;
        

        /// <summary>
        /// An ancestor cascades this task, and this component awaits it once during initialization.
        /// </summary>
        [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }

        /// <summary>
        /// The frame layout mirrors FilePreparing, with its own sequence numbers, and differs only
        /// in the text, the link row and a fixed bar value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "nem-data-card");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenElement(4, "div");
                paper.AddAttribute(5, "style", "display: flex; justify-content: space-between");

                paper.OpenElement(6, "div");
                paper.AddAttribute(7, "style", "display: flex");
                paper.AddMarkupContent(8, "<dotlottie-player src=\"https://lottie.host/837b3d3a-c8e4-480a-9e27-44c66460a0f5/aZroQjxqsh.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 150px; height: 150px\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>\r\n            ");
                paper.OpenElement(9, "div");
                paper.AddAttribute(10, "style", " margin-top: 16px; margin-left: 16px");

                paper.OpenComponent<AlsalioText>(11);
                paper.AddComponentParameter(12, "Typo", Typo.h3);
                paper.AddComponentParameter(13, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
                paper.AddComponentParameter(14, "Color", Color.Primary);
                paper.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, "Congratulations! Your files are ready for download.")));
                paper.CloseComponent();
                paper.AddMarkupContent(17, "\r\n                ");

                paper.OpenComponent<AlsalioText>(18);
                paper.AddComponentParameter(19, "Typo", Typo.body1);
                paper.AddComponentParameter(20, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                paper.AddComponentParameter(21, "Color", Color.Secondary);
                paper.AddAttribute(22, "ChildContent", (RenderFragment)(text => text.AddContent(23, "Click the link below to download your files.")));
                paper.CloseComponent();
                paper.AddMarkupContent(24, "\r\n                ");

                paper.OpenElement(25, "div");
                paper.AddAttribute(26, "style", "display:flex;margin-top: 10px; align-items:center");
                paper.OpenComponent<MudLink>(27);
                // Using this as the callback receiver re-renders the component once the download
                // call completes. Any exception from DownloadFileRequest surfaces through this
                // event handler.
                paper.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadFileRequest()));
                paper.AddComponentParameter(29, "Typo", Typo.subtitle1);
                paper.AddAttribute(30, "ChildContent", (RenderFragment)(link => link.AddContent(31, "Download files")));
                paper.CloseComponent();
                paper.AddMarkupContent(32, "\r\n                    ");
                paper.OpenComponent<AlsalioText>(33);
                paper.AddComponentParameter(34, "Class", "ml-5");
                paper.AddComponentParameter(35, "Typo", Typo.body2);
                paper.AddComponentParameter(36, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                paper.AddComponentParameter(37, "Color", Color.Primary);
                paper.AddAttribute(38, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(39, !string.IsNullOrEmpty(FileName) ? "[" + FileName + "]" : "")));
                paper.CloseComponent();
                paper.CloseElement();

                paper.CloseElement();
                paper.CloseElement();
                paper.AddMarkupContent(40, "\r\n        ");

                // The right-hand white box holds a success-coloured MudIcon, whose Icon parameter
                // takes SVG path markup as a string.
                paper.OpenElement(41, "div");
                paper.OpenElement(42, "div");
                paper.AddAttribute(43, "style", "background-color: white; padding: 10px 15px; border-radius: 10px");
                paper.OpenComponent<MudIcon>(44);
                paper.AddComponentParameter(45, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>");
                paper.AddComponentParameter(46, "Color", Color.Success);
                paper.CloseComponent();
                paper.CloseElement();
                paper.CloseElement();

                paper.CloseElement();
                paper.AddMarkupContent(47, "\r\n    ");

                paper.OpenElement(48, "div");
                paper.AddAttribute(49, "class", "nem-data-content-container");
                paper.AddAttribute(50, "onclick", new Action(() => { }));
                paper.OpenElement(51, "div");
                paper.AddAttribute(52, "class", "nem-data-info-container");
                paper.AddAttribute(53, "style", "display: block");

                // The count line renders only when TotalFileNumber has a value. With no total,
                // only the full bar remains in this section.
                if (TotalFileNumber.HasValue)
                {
                    paper.OpenElement(54, "div");
                    paper.OpenComponent<AlsalioText>(55);
                    paper.AddComponentParameter(56, "Typo", Typo.subtitle2);
                    paper.AddComponentParameter(57, "FontWeight", (TextFontWeight?)TextFontWeight.Medium);
                    paper.AddComponentParameter(58, "Style", "color: var(--mud-palette-text-secondary); ");
                    paper.AddAttribute(59, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(60, "Remaining items: ");
                        text.AddContent(61, TotalFileNumber);
                        text.AddContent(62, "/");
                        text.AddContent(63, TotalFileNumber);
                    }));
                    paper.CloseComponent();
                    paper.CloseElement();
                }

                paper.OpenElement(64, "div");
                paper.AddAttribute(65, "style", "display: flex");
                paper.OpenComponent<MudProgressLinear>(66);
                paper.AddComponentParameter(67, "Style", "margin-right:80px;margin-top: 10px");
                paper.AddComponentParameter(68, "Rounded", true);
                paper.AddComponentParameter(69, "Color", Color.Primary);
                paper.AddComponentParameter(70, "Size", Size.Large);
                // The value is a double literal, as the bar's Value parameter expects, so the bar
                // is always drawn full in this finished state.
                paper.AddComponentParameter(71, "Value", 100d);
                paper.CloseComponent();
                paper.CloseElement();

                paper.CloseElement();
                paper.CloseElement();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(72, "\r\n\r\n");
            builder.AddMarkupContent(73, "<style>\r\n    .nem-data-card{\r\n        position: relative;\r\n        background-color: var(--mud-palette-background-grey);\r\n        padding: 12px;\r\n        overflow: hidden;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// The base initialization runs first. The component can render while the cascaded task is
        /// still pending, because Blazor renders at the first incomplete await.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Without a cascaded provider, initialization ends here and _orgService stays null.
            if (OrgServiceProvider == null)
            {
                return;
            }
            _orgService = (await OrgServiceProvider)!;
        }
        /// <summary>
        /// Download File
        /// </summary>
        private async Task DownloadFileRequest()
        {
            if (string.IsNullOrWhiteSpace(DownloadToken))
            {
                return;
            }

            try
            {
                
                // The API returns a stream, which DotNetStreamReference wraps so JavaScript can
                // read it. By default the reference disposes the stream after it has been sent.
                var response = new DotNetStreamReference(stream: await _orgService!.Api.Account.DownloadFileRequest(DownloadToken));
                // The page must define a global downloadFileFromStream function, which receives
                // the file name and the stream reference in that order.
                await JS.InvokeVoidAsync("downloadFileFromStream", FileName, response);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Filled by dependency injection before any lifecycle method runs, so it is available
        /// whenever the download link can be clicked.
        /// </summary>
        [Inject] private IJSRuntime JS { get; set; } = default!;
    }
}
