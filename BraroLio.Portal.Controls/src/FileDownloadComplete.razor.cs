/*
 * Shows the finished state of a file download: a heading, an instruction line, a "Download files"
 * link with the file name in brackets, a check icon, an optional item count and a full progress
 * bar. The organisation service comes from a cascading task that is awaited once during
 * initialization and kept in a field. Clicking the link runs DownloadFileRequest. It uses that
 * service and DownloadToken to fetch a stream, then hands the stream and FileName to a JavaScript
 * function so the browser saves the file.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Controls;

public class FileDownloadComplete : AlsalioControlComponentBase
{
    /// <summary>
    /// When set, a "Remaining items" line is shown above the progress bar. When null, that line is
    /// left out of the render.
    /// </summary>
    [Parameter] public int? TotalFileNumber { get; set; }
    /// <summary>
    /// Cascading task from an ancestor component; awaited in OnInitializedAsync and cached in
    /// _orgService.
    /// </summary>
    [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; }

    [Inject]
    private IJSRuntime JS { get; set; }
    /// <summary>
    /// Shown in square brackets beside the link and also passed to JavaScript as the saved file
    /// name.
    /// </summary>
    [Parameter]
    public string FileName { get; set; } = string.Empty;
    /// <summary>
    /// Identifies the prepared file to the API; a null, empty or whitespace token makes the
    /// download link do nothing.
    /// </summary>
    [Parameter]
    public string DownloadToken { get; set; } = string.Empty;

    /// <summary>
    /// Resolved service used by DownloadFileRequest; stays null when no provider is cascaded.
    /// </summary>
    private OrgService _orgService;

    /// <summary>
    /// The render tree is built by hand. Each sequence number belongs to one call site and must
    /// stay fixed and unique, because Blazor's diffing matches frames between renders by these
    /// numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(3, "div");
            content.AddAttribute(4, "style", "display: flex; justify-content: space-between");
            content.OpenElement(5, "div");
            content.AddAttribute(6, "style", "display: flex");
            // Added as a raw markup string, so Blazor does not diff the contents of this element.
            content.AddMarkupContent(7, "<dotlottie-player src=\"https://lottie.host/837b3d3a-c8e4-480a-9e27-44c66460a0f5/aZroQjxqsh.lottie\" background=\"transparent\" speed=\"1\" style=\"width: 150px; height: 150px\" direction=\"1\" mode=\"normal\" loop autoplay></dotlottie-player>");
            content.OpenElement(8, "div");
            content.AddAttribute(9, "style", " margin-top: 16px; margin-left: 16px");

            content.OpenComponent<AlsalioText>(10);
            content.AddComponentParameter(11, "Typo", Typo.h4);
            content.AddComponentParameter(12, "FontWeight", (TextFontWeight?)TextFontWeight.Bold);
            content.AddComponentParameter(13, "Color", Color.Primary);
            content.AddComponentParameter(14, "ChildContent", (RenderFragment)(text => text.AddContent(15, "Congratulations! Your files are ready for download.")));
            content.CloseComponent();

            content.OpenComponent<AlsalioText>(17);
            content.AddComponentParameter(18, "Typo", Typo.body1);
            content.AddComponentParameter(19, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
            content.AddComponentParameter(20, "Color", Color.Secondary);
            content.AddComponentParameter(21, "ChildContent", (RenderFragment)(text => text.AddContent(22, "Click the link below to download your files.")));
            content.CloseComponent();

            content.OpenElement(24, "div");
            content.AddAttribute(25, "style", "display:flex; margin-top: 10px; align-items:center");
            content.OpenComponent<MudLink>(26);
            // Bound to this component, so the click runs DownloadFileRequest and the component
            // re-renders afterwards.
            content.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadFileRequest));
            content.AddComponentParameter(28, "Typo", Typo.subtitle1);
            content.AddComponentParameter(29, "ChildContent", (RenderFragment)(text => text.AddContent(30, "Download files")));
            content.CloseComponent();

            content.OpenComponent<AlsalioText>(32);
            content.AddComponentParameter(33, "Class", "ml-3");
            content.AddComponentParameter(34, "Typo", Typo.body2);
            content.AddComponentParameter(35, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
            content.AddComponentParameter(36, "Color", Color.Primary);
            // An empty or null FileName renders an empty string rather than a pair of empty
            // brackets.
            content.AddComponentParameter(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, !string.IsNullOrEmpty(FileName) ? "[" + FileName + "]" : "")));
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(40, "div");
            content.OpenElement(41, "div");
            content.AddAttribute(42, "style", "background-color: white; padding: 10px 15px; border-radius: 10px");
            content.OpenComponent<MudIcon>(43);
            content.AddComponentParameter(44, "Icon", Icons.Material.Filled.Check);
            content.AddComponentParameter(45, "Color", Color.Success);
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();

            content.OpenElement(47, "div");
            content.AddAttribute(48, "onclick", new Action(() => { }));
            content.OpenElement(49, "div");
            content.AddAttribute(50, "style", "display: block");
            // Both numbers come from the same parameter, so a value of 5 renders as "Remaining
            // items: 5/5".
            if (TotalFileNumber.HasValue)
            {
                content.OpenElement(51, "div");
                content.OpenComponent<AlsalioText>(52);
                content.AddComponentParameter(53, "Typo", Typo.subtitle2);
                content.AddComponentParameter(54, "FontWeight", (TextFontWeight?)TextFontWeight.SemiBold);
                content.AddComponentParameter(55, "Style", "color: var(--mud-palette-text-secondary); ");
                content.AddComponentParameter(56, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(57, "Remaining items: ");
                    text.AddContent(58, TotalFileNumber);
                    text.AddContent(59, "/");
                    text.AddContent(60, TotalFileNumber);
                }));
                content.CloseComponent();
                content.CloseElement();
            }

            content.OpenElement(61, "div");
            content.AddAttribute(62, "style", "display: flex");
            content.OpenComponent<MudProgressLinear>(63);
            content.AddComponentParameter(64, "Style", "margin-right:80px;margin-top: 10px");
            content.AddComponentParameter(65, "Rounded", true);
            content.AddComponentParameter(66, "Color", Color.Primary);
            content.AddComponentParameter(67, "Size", Size.Large);
            // Fixed at 100, so the bar is always drawn full in this finished view.
            content.AddComponentParameter(68, "Value", 100d);
            content.CloseComponent();
            content.CloseElement();
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Base initialization runs first, and a missing provider leaves _orgService null instead
        // of awaiting a null task.
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
    }

    /// <summary>
    /// Returns at once when there is no token. Otherwise it fetches the file stream and passes it
    /// to the browser.
    /// </summary>
    private async Task DownloadFileRequest()
    {
        if (string.IsNullOrWhiteSpace(DownloadToken))
        {
            return;
        }

        try
        {
            // The API call returns a stream for the prepared file, looked up by DownloadToken.
            var stream = await _orgService?.Api.FileDownloadRequest.DownloadFileRequest(DownloadToken);
            // Wrapping the stream in DotNetStreamReference lets JS interop read it from .NET as a
            // stream.
            var fileStream = new DotNetStreamReference(stream);
            // Calls the JavaScript function "downloadFileFromStream" with the file name and the
            // stream reference; the browser-side function does the actual save.
            await JS.InvokeVoidAsync("downloadFileFromStream", FileName, fileStream); 
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
}
