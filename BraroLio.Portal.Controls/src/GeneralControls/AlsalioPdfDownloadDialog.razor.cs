/*
 * Shows a PDF in a MudBlazor dialog with buttons to close it, download files or open a details
 * page. OnInitializedAsync awaits the cascaded OrgService, asks GetFilesList for Pdf links, keeps
 * the first link's token and file name, and fetches a stream that goes to AlsalioPdfViewer along
 * with any error text. One download button is rendered for each entry in FileTypesToDownload, and
 * each calls DoFileDownload. DoFileDownload fetches fresh streams by token and passes each one,
 * with its file name, to the JS function downloadFileFromStream. _error and _downloadInProgress
 * decide whether the download buttons are enabled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Controls.GeneralControls
{
    public class AlsalioPdfDownloadDialog : ComponentBase
    {
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private ISnackbar Snackbar { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Parameter]
        public string Entity { get; set; } = string.Empty;
        [Parameter]
        public string Title { get; set; } = string.Empty;
        [Parameter]
        public string NavigateUrl { get; set; } = string.Empty;

        private string _fileName = string.Empty;
        private string _fileDownloadToken = string.Empty;
        private string _error = string.Empty;

        /// <summary>
        /// Set once in OnInitializedAsync. While it is null, DoFileDownload returns without
        /// downloading anything.
        /// </summary>
        private OrgService? _orgService;
        /// <summary>
        /// The stream the viewer reads. It stays null when there is no token or the fetch fails.
        /// </summary>
        private Stream? _stream;
        private bool _downloadInProgress;

        [CascadingParameter]
        MudDialogInstance? MudDialog { get; set; }
        [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }
        [Parameter] public Func<FileLinkType, Task<List<PortalFileLinkItemDto>>>? GetFilesList { get; set; }
        [Parameter] public List<FileLinkType> FileTypesToDownload { get; set; }

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // With no cascaded provider, _error stays empty and _stream stays null, so the viewer
            // keeps showing its loading skeleton.
            if (OrgServiceProvider == null) { return; }
            _orgService = await OrgServiceProvider;

            _error = "";
            if (_orgService != null)
            {
                try
                {
                    // Only the first Pdf entry is used. An exception here, including one from
                    // calling a null GetFilesList, is caught below and turned into _error.
                    var files = await GetFilesList!(FileLinkType.Pdf);
                    // For a null or empty list the token becomes null and the file name falls back
                    // to "Sample".
                    _fileDownloadToken = files?.FirstOrDefault()?.DownloadToken;
                    _fileName = files?.FirstOrDefault()?.FileName ?? "Sample";
                    // An exception while fetching the stream is reported through _error too.
                    if (!string.IsNullOrEmpty(_fileDownloadToken))
                        _stream = await _orgService.Api.PortalFile[_fileDownloadToken].DownloadFileRequest();
                }
                catch (Exception ex)
                {
                    _error = "Sorry, Error fetching data. Reason, " + ex.Message;
                    StateHasChanged();
                    return;
                }
                // Three outcomes: a token with a stream clears _error; a token without a stream
                // gives "Pdf data not available"; no token gives "Pdf is not available".
                if (!string.IsNullOrEmpty(_fileDownloadToken))
                {
                    _error = "";
                    if (_stream == null)
                    {
                        _error = "Sorry, Pdf data not available.";
                    }
                }
                else
                {
                    _error = "Sorry, Pdf is not available.";
                }
            }
            else
            {
                _error = "Sorry, Error fetching invoice data.";
            }


            // Requests a render so the viewer receives the final _stream and _error values.
            StateHasChanged();
        }

        public void DoClose()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Sets _downloadInProgress before the work and clears it after success or a caught
        /// exception. Because the OnClick callbacks are bound to this component, Blazor re-renders
        /// when the handler yields and when it ends, so the buttons disable and re-enable with it.
        /// </summary>
        public async Task DoFileDownload(FileLinkType type)
        {
            _downloadInProgress = true;
            if (_orgService == null) { return; }

            try
            {
                if (type == FileLinkType.Pdf)
                {
                    // Requests a new stream with the saved token instead of reusing _stream, which
                    // is handed to the viewer for display.
                    var fileStream = new DotNetStreamReference(await _orgService.Api.PortalFile[_fileDownloadToken].DownloadFileRequest());
                    await JsRuntime.InvokeVoidAsync(
                        "downloadFileFromStream",
                        _fileName,
                        fileStream
                        );
                }
                else
                {
                    // For other types, every returned file is fetched and handed to JS one at a
                    // time, in list order. An exception at any file stops the remaining ones and
                    // shows the snackbar.
                    var files = await GetFilesList!(type);
                    foreach (var file in files)
                    {
                        var stream = await _orgService.Api.PortalFile[file.DownloadToken].DownloadFileRequest();
                        var fileName = file.FileName;
                        var fileStream = new DotNetStreamReference(stream);
                        await JsRuntime.InvokeVoidAsync(
                            "downloadFileFromStream",
                            fileName,
                            fileStream
                            );
                    }
                }


            }
            catch (Exception ex)
            {

                Snackbar.Add("Error occured while downloading file/s", Severity.Error);
            }


            // Runs after both success and a caught exception, so the buttons become usable again.
            _downloadInProgress = false;
        }
        public void DoView()
        {
            NavigationManager.NavigateTo(NavigateUrl);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The dialog body holds the viewer inside a grey, centred paper 80vh high; the actions
            // row holds CLOSE, a spacer, the download buttons and DETAILS.
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(2);
                content.AddComponentParameter(3, "Class", "d-flex pa-2");
                content.AddComponentParameter(4, "Elevation", 0);
                content.AddComponentParameter(5, "Height", "80vh");
                content.AddComponentParameter(6, "Style", "background-color:var(--mud-palette-background-grey); align-items:center; justify-content:center");
                content.AddAttribute(7, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<AlsalioPdfViewer>(8);
                    paper.AddComponentParameter(9, "Title", Title);
                    // Passing _error makes the viewer show the message instead of the iframe.
                    paper.AddComponentParameter(10, "Stream", _stream);
                    paper.AddComponentParameter(11, "ErrorMessage", _error);
                    paper.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(12, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(13);
                actions.AddComponentParameter(14, "Style", "text-transform:none");
                actions.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoClose));
                actions.AddComponentParameter(16, "Variant", Variant.Filled);
                actions.AddAttribute(17, "ChildContent", (RenderFragment)(label => label.AddContent(18, "CLOSE")));
                actions.CloseComponent();

                // Pushes the buttons after it to the far end of the actions row.
                actions.OpenComponent<MudSpacer>(20);
                actions.CloseComponent();

                // The loop reuses the same sequence numbers on each pass, so Blazor matches these
                // buttons by their order.
                foreach (var fileType in FileTypesToDownload)
                {
                    actions.OpenComponent<MudButton>(21);
                    actions.AddComponentParameter(22, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 9h-4V3H9v6H5l7 7 7-7zM5 18v2h14v-2H5z\"/>");
                    // Downloads are blocked while any error text is set or a download is running.
                    actions.AddComponentParameter(23, "Disabled", !string.IsNullOrEmpty(_error) || _downloadInProgress);
                    actions.AddComponentParameter(24, "Style", "text-transform:none");
                    // The foreach variable is new on each pass, so each button downloads its own
                    // file type.
                    actions.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DoFileDownload(fileType)));
                    actions.AddComponentParameter(26, "Variant", Variant.Filled);
                    actions.AddComponentParameter(27, "Color", Color.Primary);
                    // Pdf is labelled "PDF"; other types show their enum name passed through
                    // AddSpacesBeforeCapitals and upper-cased.
                    actions.AddAttribute(28, "ChildContent", (RenderFragment)(label =>
                        label.AddContent(29, fileType != FileLinkType.Pdf
                            ? fileType.ToString().AddSpacesBeforeCapitals().ToUpper()
                            : "PDF")));
                    actions.CloseComponent();
                }

                actions.OpenComponent<MudButton>(30);
                actions.AddComponentParameter(31, "Style", "text-transform:none");
                // DETAILS navigates to NavigateUrl without closing the dialog first.
                actions.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DoView));
                actions.AddComponentParameter(33, "Variant", Variant.Filled);
                actions.AddComponentParameter(34, "Color", Color.Secondary);
                actions.AddAttribute(35, "ChildContent", (RenderFragment)(label => label.AddContent(36, "DETAILS")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

    }
}
