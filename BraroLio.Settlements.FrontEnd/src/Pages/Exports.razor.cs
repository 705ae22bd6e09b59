/*
 * A Blazor page, built in code rather than markup, that shows a chosen participant's settlement
 * export files for a chosen year to an authorized user. OnInitialized fills a fixed three-year
 * list. OnParametersSetAsync runs on each route parameter set and resolves the settlement service.
 * It then loads participant codes, takes the participant and year from the route or falls back to
 * defaults, and fetches two lists: export files split by trigger, and the year's exported details.
 * The two dropdown handlers rewrite the route in place and reload the details, and BuildRenderTree
 * draws tabs from this shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Controls.GeneralControls;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;
using BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

namespace BraroLio.Settlements.FrontEnd.Pages
{
    /// <summary>
    /// Exports is a razor page that displays the exports view.
    /// </summary>
    [Authorize]
    [Route("/Org/{OrgCode}/settlements/Exports/{participantCode?}/{year?}")]
    [Route("/Org/{OrgCode}/settlements/Exports")]
    public class Exports : ComponentBase
    {
        /// <summary>
        /// Resolves the settlement service asynchronously in OnParametersSetAsync; the page calls
        /// no other members on it.
        /// </summary>
        [Inject]
        private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;

        /// <summary>
        /// Used by the dropdown handlers to rewrite the browser path without reloading the page.
        /// </summary>
        [Inject]
        private NavigationManager _nav { get; set; } = null!;
        /// <summary>
        /// Route value; it is passed to the secure page wrapper as the org and is built into every
        /// path the handlers navigate to.
        /// </summary>
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        /// <summary>
        /// The Settlement Participant Code sent in the path
        /// </summary>
        [Parameter]
        public string? ParticipantCode { get; set; }

        /// <summary>
        /// The year sent in the path
        /// </summary>
        [Parameter]
        public string? Year{ get; set; }

        /// <summary>
        /// Assigned at the start of each OnParametersSetAsync; LoadExportFiles and both handlers
        /// dereference it, so they rely on that call having run first.
        /// </summary>
        private ISettlementService SettlementService { get; set; } = default!;
        /// <summary>
        /// Participant codes from the service; the first entry is the fallback selection when the
        /// route gives none or an unknown one.
        /// </summary>
        private List<string> _participantList = new List<string>();
        /// <summary>
        /// Year choices as strings, set once in OnInitialized; a route year is accepted only if its
        /// text appears here exactly.
        /// </summary>
        private List<string> _yearList = new List<string>();
        /// <summary>
        /// Export files for the current participant across all triggers; each trigger tab filters
        /// this list when it renders.
        /// </summary>
        private List<ExportFileDto> _exportFiles = new List<ExportFileDto>();

        /// <summary>
        /// Current participant selection, bound to the participant dropdown and sent in every
        /// export request.
        /// </summary>
        private string _participantCode = string.Empty;
        /// <summary>
        /// Current year as text, bound to the year dropdown; LoadExportFiles parses it and falls
        /// back to the current year when it is not numeric.
        /// </summary>
        private string _selectedYear = string.Empty;
        /// <summary>
        /// Parses _selectedYear and returns it only when it lies between 1 and 9998 inclusive,
        /// otherwise 0; for example "abc" or "10000" gives 0.
        /// </summary>
        private int SelectedYearInt()
        {
            int year;
            if (int.TryParse(_selectedYear, out year)&& year>0 && year<9999)
            {
                return year;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Exported file details for the selected participant and year; these feed the All Exports
        /// tab.
        /// </summary>
        private List<ExportDetail> _participantExportFiles = new List<ExportDetail>();

        private OrgOption _orgOptions = new OrgOption();
        /// <summary>
        /// When non-empty, the header error banner becomes visible; OnParametersSetAsync clears it
        /// on each run before loading.
        /// </summary>
        private string _errorMessage = string.Empty;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // With current year Y, the list becomes Y-1, Y, Y+1 in that order, and Y is
            // preselected.
            int year = DateTime.Now.Year;
            _yearList = new List<string>()
            {
                (year - 1).ToString(),
                year.ToString(),
                (year + 1).ToString()
            };
            _selectedYear = year.ToString();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Getting the settlement service
            SettlementService = await SettlementClient!.GetSettlementService();

            try
            {
                _errorMessage = string.Empty;
                // Load the participant codes
                _participantList = await SettlementService!.ParticipantCodes();

                // load options based on Org.
                _orgOptions = await SettlementService.GetOrgOptions();

                int yearInt;
                // Route year handling: a numeric value present in _yearList is kept, and anything
                // else, such as "abc" or "07" (which parses but is not in the list as text),
                // resets to the current year.
                if (int.TryParse(Year, out yearInt))
                {
                    if (_yearList.Contains(Year))
                    {
                        _selectedYear = yearInt.ToString();
                    }
                    else
                    {
                        _selectedYear = DateTime.Now.Year.ToString();
                    }
                }
                else
                {
                    _selectedYear = DateTime.Now.Year.ToString();
                }


                // With no participant codes, no export data is fetched and the export lists keep
                // whatever values they already held.
                if (_participantList.Count > 0)
                {
                    // If ParticipantCode is set and is a known participant, set the
                    //participant code to the one passed in the path.
                    if (ParticipantCode != null && _participantList.Contains(ParticipantCode))
                    {
                        _participantCode = ParticipantCode;
                    }
                    else
                    {
                        _participantCode = _participantList[0];
                    }

                    // The year-filtered details must load after _participantCode is set above,
                    // because LoadExportFiles builds its request from that field.
                    await LoadExportFiles(_participantCode);


                    // Calling the service to get the list of export Files based on the suppiled participant.
                    PageResponse<ExportFileDto> pageResponse = await SettlementService!.Export.GetExportFiles(_participantCode!);
                    // Unlike the details list, this call passes no year, so the trigger tabs show
                    // whatever the service returns for the participant.
                    _exportFiles = pageResponse.Items!.ToList();

                    
                    Console.WriteLine($"Getting the export files year:{Year} count:{_participantExportFiles.Count()}");
                }

            }
            catch(Exception ex)
            {
                // Any failure from the participant, options or export calls ends up here, and the
                // page still renders with the banner; failures from GetSettlementService happen
                // before the try and are not caught here.
                Console.Error.WriteLine($"Error loading Settlements Calendar. {ex}");
                _errorMessage = "Error loading Settlements Exports. Please try again later.";
            }
        }

        /// <summary>
        /// Reads _participantCode and _selectedYear rather than only its argument, so callers
        /// update those fields before awaiting it.
        /// </summary>
        private async Task LoadExportFiles(string participantCode)
        {
            int year;
            if (!int.TryParse(_selectedYear, out year))
            {
                year = DateTime.Now.Year;
            
            }

            // IsPaged is false, so the whole set is requested in one response rather than a single
            // page.
            PageRequest<string> request = new PageRequest<string>()
            {
                item = _participantCode,
                IsPaged = false,
            };


            PageResponse<ExportDetail>? getResponse = await SettlementService!.Export.GetParticipantExportedFiles(year, request);
            // A null response leaves the previous details list in place instead of clearing it.
            if(getResponse != null)
            {
                _participantExportFiles = getResponse!.Items!.ToList();
            }
        }

        /// <summary>
        /// Participant Changed Event - Fires when the participant code changes
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private async Task ParticipantChangedEvent(string newValue)
        {
            // Picking the same participant again does nothing, which avoids a redundant navigation
            // and reload.
            if (newValue != _participantCode)
            {

                _participantCode = newValue;
                //updating the path when the participant code is changed,
                //without forcing a reload and replacing the navigation entry.
                _nav.NavigateTo($"/org/{OrgCode}/settlements/exports/{_participantCode}", false, true);

                // Calling Load Export Files when the participant code is changed.
                await LoadExportFiles(_participantCode);
            }
        }

        /// <summary>
        /// Selected Year Changed Event - Fires when the year changes
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private async Task SelectedYearChanged(string newValue)
        {
            // The new year is stored as the dropdown's text; the route built below carries both
            // participant and year so the selection survives in the address.
            if (newValue != _selectedYear)
            {

                _selectedYear = newValue;
                //updating the path when the year is changed,
                //without forcing a reload and replacing the navigation entry.
                _nav.NavigateTo($"/org/{OrgCode}/settlements/Exports/{_participantCode}/{_selectedYear}", false, true);

                // Calling Load Export Files when the year is changed.
                await LoadExportFiles(_participantCode);
            }
        }

        /// <summary>
        /// Every nested RenderFragment starts its own builder, and sequence numbers must stay fixed
        /// for each call site so Blazor can diff renders; they are literals and are never computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The whole page is wrapped in AlsalioSecurePage with Read permission on
            // "/org/settlement". Everything below is passed in as its ChildContent.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/settlement");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            // ChildContent is supplied as a lambda, so the page body is built only when the secure
            // wrapper chooses to render it.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<AlsalioPage>(5);
                pageBuilder.AddComponentParameter(6, "Title", "Settlement Exports");
                pageBuilder.AddComponentParameter(7, "SubTitle", "Exported settlement files");
                pageBuilder.AddComponentParameter(8, "MinHeight", "82vh");
                pageBuilder.AddAttribute(9, "HeaderContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<AlsalioErrorMessage>(10);
                    headerBuilder.AddComponentParameter(11, "Message", _errorMessage);
                    headerBuilder.AddComponentParameter(12, "Size", AlsalioErrorMessage.ErrorSize.Small);
                    // The banner is always in the tree and is hidden through Visible rather than
                    // left out, so the tree shape stays the same between renders.
                    headerBuilder.AddComponentParameter(13, "Visible", !string.IsNullOrEmpty(_errorMessage));
                    headerBuilder.CloseComponent();
                }));
                pageBuilder.AddAttribute(14, "TitleRightContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.OpenComponent<MudStack>(15);
                    titleBuilder.AddComponentParameter(16, "Row", true);
                    titleBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(stackBuilder =>
                    {
                        stackBuilder.OpenComponent<AlsalioSelectSimpleStringList>(18);
                        stackBuilder.AddComponentParameter(19, "Items", _yearList);
                        stackBuilder.AddComponentParameter(20, "Value", _selectedYear);
                        stackBuilder.AddComponentParameter(21, "Label", "Year");
                        stackBuilder.AddComponentParameter(22, "MarginTop", 0);
                        stackBuilder.AddComponentParameter(23, "WidthInChars", 10);
                        // EventCallback.Factory with this as the receiver makes Blazor re-render
                        // this page after the async handler finishes, which shows the reloaded
                        // details.
                        stackBuilder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, SelectedYearChanged));
                        stackBuilder.CloseComponent();

                        stackBuilder.OpenComponent<AlsalioSelectSimpleStringList>(26);
                        stackBuilder.AddComponentParameter(27, "Label", "Participant Code");
                        stackBuilder.AddComponentParameter(28, "Items", _participantList);
                        stackBuilder.AddComponentParameter(29, "Value", _participantCode);
                        stackBuilder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<string>(this, ParticipantChangedEvent));
                        stackBuilder.AddComponentParameter(31, "WidthInChars", 10);
                        stackBuilder.AddComponentParameter(32, "MarginTop", 0);
                        stackBuilder.CloseComponent();
                    }));
                    titleBuilder.CloseComponent();
                }));
                pageBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<AlsalioTabSet>(34);
                    contentBuilder.AddComponentParameter(35, "MinHeightViewPortPercentage", 76);
                    contentBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(tabBuilder =>
                    {
                        // Each helper call sits in its own region because the helper reuses
                        // sequence numbers 0 to 6; regions give each call a separate sequence
                        // space, so the four tabs do not collide.
                        tabBuilder.OpenRegion(37);
                        RenderExportFilesTab(tabBuilder, "Daily", eSettlementExportTrigger.Daily);
                        tabBuilder.CloseRegion();

                        tabBuilder.OpenRegion(38);
                        RenderExportFilesTab(tabBuilder, "Weekly", eSettlementExportTrigger.Weekly);
                        tabBuilder.CloseRegion();

                        tabBuilder.OpenRegion(39);
                        RenderExportFilesTab(tabBuilder, "Monthly", eSettlementExportTrigger.Monthly);
                        tabBuilder.CloseRegion();

                        tabBuilder.OpenRegion(40);
                        RenderExportFilesTab(tabBuilder, "Case Exports", eSettlementExportTrigger.Case);
                        tabBuilder.CloseRegion();

                        // The All Exports tab is built inline and shows the year-filtered detail
                        // list rather than the trigger-split file list.
                        tabBuilder.OpenComponent<AlsalioTab>(69);
                        tabBuilder.AddComponentParameter(70, "Title", "All Exports");
                        tabBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(detailsBuilder =>
                        {
                            detailsBuilder.OpenComponent<ExportDetails>(72);
                            detailsBuilder.AddComponentParameter(73, "ExportFiles", _participantExportFiles);
                            detailsBuilder.CloseComponent();
                        }));
                        tabBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                }));
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one tab whose grid receives only the files whose Trigger equals the given value,
        /// filtered again on every render; files with any trigger other than the four requested by
        /// BuildRenderTree appear in none of these tabs.
        /// </summary>
        private void RenderExportFilesTab(RenderTreeBuilder builder, string title, eSettlementExportTrigger trigger)
        {
            builder.OpenComponent<AlsalioTab>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<ExportFilesGrid>(3);
                gridBuilder.AddComponentParameter(4, "Trigger", trigger);
                // The grid also gets the current participant, so it matches the dropdown after a
                // change has been rendered.
                gridBuilder.AddComponentParameter(5, "ParticipantCode", _participantCode);
                gridBuilder.AddComponentParameter(6, "ExportFiles", _exportFiles.Where(x => x.Trigger == trigger).ToList());
                gridBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
