/*
 * Shows a statement's flattened details in an info card beside the statement's PDF, in a
 * two-column MudGrid. The details come from the StatementData parameter, and the OrgService comes
 * from a cascading Task. On the first render the component fetches the statement using the first
 * item of the "StatementNumber" entry. It picks the first file whose Type is FileLinkType.Pdf,
 * downloads that file into stream and records any failure in _error. A StateHasChanged call then
 * lets RenderPdf pass both values to AlsalioPdfViewer.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Finance.StatementDetailTabs
{
    [Authorize]
    public class StatementMain : ComponentBase
    {
        /// <summary>
        /// Empty means no error. Each branch of the first-render load sets this value, and the PDF
        /// viewer displays it.
        /// </summary>
        private string _error { get; set; } = string.Empty;
        [CascadingParameter]
        public Task<OrgService>? OrgServiceProvider { get; set; }

        /// <summary>
        /// The load needs a "StatementNumber" key; without one, indexing throws
        /// KeyNotFoundException, and nothing in this component catches it.
        /// </summary>
        [Parameter]
        public Dictionary<string, (string, string)>? StatementData { get; set; }
        OrgService? _orgService;
        /// <summary>
        /// Null until a download succeeds; RenderPdf passes whatever it holds at each render.
        /// </summary>
        Stream? stream;

        /// <summary>
        /// async void returns to the framework at the first await. _orgService may still be null
        /// when the first OnAfterRenderAsync runs, and that path awaits the provider itself.
        /// </summary>
        protected override async void OnInitialized()
        {
            base.OnInitialized();

            // Without a provider the field stays null, and the first-render load falls through to
            // the fetch error message.
            if (OrgServiceProvider is null) { return; }
            this._orgService = await OrgServiceProvider;
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only the first render loads data; the re-render caused by StateHasChanged arrives
            // with firstRender false and skips to the base call.
            if (firstRender)
            {
                if (_orgService == null && OrgServiceProvider != null)
                    _orgService = await OrgServiceProvider;
                if (_orgService != null && StatementData != null)
                {
                    var statementId = StatementData["StatementNumber"].Item1;
                    // Fetches the statement again by id; this method uses only its Files list.
                    var files = (await _orgService.Api.Statement[statementId].DataAsync()).Files;
                    // Only a file whose Type is Pdf qualifies. If none matches, or the match has
                    // an empty token, the else branch reports the PDF as unavailable.
                    var token = files.FirstOrDefault((file) => file.Type == Model.Enums.FileLinkType.Pdf)?.DownloadToken;
                    if (!string.IsNullOrEmpty(token))
                    {
                        stream = await _orgService.Api.PortalFile[token].DownloadFileRequest();
                        // Cleared before the null check so that a successful download ends with no
                        // message.
                        _error = "";
                        if (stream == null)
                            _error = "Sorry, Pdf data not available.";

                    }
                    else _error = "Sorry, Pdf is not available.";
                }
                else
                {
                    // Reached when no OrgService was provided or StatementData is null.
                    _error = "Sorry, Error fetching statement data.";
                }
                // OnAfterRenderAsync does not re-render by itself, so this call is needed for the
                // viewer to show the downloaded stream or the message.
                StateHasChanged();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Two columns at the md breakpoint: details at width 4 and the PDF at width 8, with a
        /// minimum height of 80vh.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Justify", Justify.FlexStart);
            builder.AddComponentParameter(2, "Style", "justify-content:space-between;");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "md", 4);
                grid.AddAttribute(2, "ChildContent", (RenderFragment)RenderInformation);
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(3);
                grid.AddComponentParameter(4, "md", 8);
                grid.AddComponentParameter(5, "Style", "min-height:80vh");
                grid.AddAttribute(6, "ChildContent", (RenderFragment)RenderPdf);
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderInformation(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2");
            builder.AddComponentParameter(3, "Style", "background-color:var(--mud-palette-background-grey);");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<AlsalioInfoCard>(0);
                paper.AddComponentParameter(1, "Title", "Information");
                // The card shows the same dictionary that the load reads its statement id from.
                paper.AddComponentParameter(2, "KeyValueDictionary", StatementData);
                paper.AddComponentParameter(3, "Style", "background-color:transparent;margin-bottom:5px;");
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Before the load finishes, the viewer receives the initial values: a null stream and an
        /// empty message.
        /// </summary>
        private void RenderPdf(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "d-flex pa-2");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Height", "100%");
            builder.AddComponentParameter(4, "Style", "background-color:var(--mud-palette-background-grey); align-items:center; justify-content:center");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<AlsalioPdfViewer>(0);
                paper.AddComponentParameter(1, "Title", "PDF Details");
                paper.AddComponentParameter(2, "Stream", stream);
                paper.AddComponentParameter(3, "ShowToolBar", true);
                paper.AddComponentParameter(4, "ErrorMessage", _error);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
