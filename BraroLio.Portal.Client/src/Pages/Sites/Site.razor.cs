/*
 * Shows one site's details page within an organisation, addressed by OrgCode and Nmi with an
 * optional tab. OnInitializedAsync only builds the breadcrumbs. The data work waits for
 * OnSecuredAccessAsync, which stores the OrgService that every API call goes through, loads the
 * site record once, wires the tab callbacks and fetches the first meter-data frame. After that,
 * the date and aggregation handlers update the shared query state and refetch _dataFrame. The
 * label handlers add or delete a label on the server and then reload the whole site record, so the
 * labels shown match the server.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Client.Pages.Sites
{

    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Site/{Nmi}")]
    [Route("/Org/{OrgCode}/Site/{Nmi}/{TabName}")]
    public partial class Site : ComponentBase
    {
        //Dependency Injection
        [Inject] public ISnackbar SnackBar { get; set; } = null!; //Inject MudBlazor snack-bar service

        /// <summary>
        /// Nmi is used both as the site key and as the meter key in the data-points call, and it
        /// also appears in the title and the tab URL.
        /// </summary>
        [Parameter] public string? Nmi { get; set; }
        /// <summary>
        /// ChangeActiveTab changes this in place without navigating, so the URL can keep an older
        /// tab segment.
        /// </summary>
        [Parameter] public string? TabName { get; set; }
        [Parameter] public required string OrgCode { get; set; }
        [Inject] private NavigationManager NavManager { get; set; } = null!;

        // local variables
        private string _title = default!;
        private string _address = default!;
        private SiteDataDto _siteData = default!;
        /// <summary>
        /// Replaced on each date or aggregation change, whereas _dataFrameMonthly is set only in
        /// OnSecuredAccessAsync and keeps the first query's frame.
        /// </summary>
        private DataFrame _dataFrame = default!;
        private DataFrame _dataFrameMonthly = default!;
        private List<BreadcrumbItem> Breadcrumbs { get; set; } = default!;
        private SiteConfigData? _siteConfigData = default!;
        private MudBlazor.DateRange _dateRange = default!;
        // Daily until the toolbar picks a level (it offers no Raw, the enum's default).
        private AggregationLevel _aggregationLevel = AggregationLevel.Daily;
        private PortalSiteTabParameters _portalSiteTabParameters= default!;
        private string _loginUser = string.Empty;
        /// <summary>
        /// The base route without the tab segment; for OrgCode "ABC" and Nmi "123" it is
        /// "/Org/ABC/Site/123".
        /// </summary>
        private string _tabPageUrl = default!;
        /// <summary>
        /// Stays unset until OnSecuredAccessAsync assigns it, so every method that calls the API
        /// relies on that having run first.
        /// </summary>
        private OrgService OrgService { get; set; } = default!;


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The last crumb is created disabled, which marks the current page.
            Breadcrumbs =
            [
                new BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home"), false, null),
                new BreadcrumbItem("Sites", NavManager.GetOrgUrl("/Sites"), false, null),
                new BreadcrumbItem("Site details", NavManager.GetOrgUrl("/Sites/Site/" + Nmi), true, null)
            ];
        }

        private async Task<SiteDataDto> LoadSiteDataAsync()
        {
            try
            {
                // On any exception the error is written to the console, a snackbar is shown and an
                // empty SiteDataDto is returned, so callers always get a non-null object.
                return await OrgService.Api.Site[Nmi!].DataAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                SnackBar.ShowSnackBar("Failed to Fetch Site Details",Severity.Error);
            }
            return new SiteDataDto();
        }

        private async Task<DataFrame?> LoadMeterDataAsync()
        {
            // Returns null without sending a request when either key is blank, and the callers
            // store that null in _dataFrame.
            if (string.IsNullOrWhiteSpace(OrgCode) || string.IsNullOrWhiteSpace(Nmi))
            {
                return null;
            }
            // Before any date change _dateRange is unset, so no dates are sent and the server takes
            // its default range; _aggregationLevel is still at its default.
            var query = new DataPointQueryDto()
            {
                Title = "Averaged Monthly Consumption",
                FromDate = _dateRange?.Start,
                ToDate = _dateRange?.End,
                AggregationLevel = _aggregationLevel,
                Columns = new List<RequestedDataColumn>
                {
                    new ()
                    {
                       // Columns without an Aggregation leave it at its default value. The title
                       // stays the same whatever aggregation level is chosen.
                       ColumnType = DataColumnType.ReadTime,
                       Aggregation = AggregationType.Avg
                    },
                    new ()
                    {
                        ColumnType = DataColumnType.LoadProfileStatus
                    },
                    new ()
                    {
                        ColumnType = DataColumnType.PeakKwDailyAll,
                        Aggregation = AggregationType.Sum
                    },
                    new ()
                    {
                        ColumnType = DataColumnType.EstimationReason
                    },
                    new ()
                    {
                        ColumnType = DataColumnType.KwhAll,
                        Aggregation = AggregationType.Avg
                    },
                }
            };
            return await OrgService.Api.Site[Nmi!].MeterData[Nmi!].DataPoints.ListAsync(query);
        }

        private async Task OnChangeDate(MudBlazor.DateRange dateRange)
        {
            _dateRange = dateRange;
            // Keeps the current aggregation level, because the date range and the level feed the
            // same query.
            _dataFrame = await LoadMeterDataAsync() ?? default!;
            // Requests a re-render so the new frame is drawn.
            StateHasChanged();
        }

        private async Task OnChangeAggregationLevel(AggregationLevel aggregationLevel)
        {
            _aggregationLevel = aggregationLevel;
            _dataFrame = await LoadMeterDataAsync() ?? default!;
            StateHasChanged();
        }
        public void OnAccountsClick()
        {
            // Navigates within the app to the site's account, with no forced reload and with a new
            // history entry. If _siteData is null, the URL ends at "/Account/".
            NavManager?.NavigateTo("/Org/" + OrgCode + "/Account/" + _siteData?.AccountNumber, false, false);
        }

        private void ChangeActiveTab(string tabName)
        {
            TabName = tabName;
            StateHasChanged();
        }

        private async Task OnCloseLabel(string labelName)
        {
            // Takes the first label whose name matches. If none matches, or the site data is
            // missing, nothing is removed and no message is shown.
            var label = _siteData?.Labels.FirstOrDefault(label => label.LabelName == labelName);
            if (label != null)
            {
                await RemoveLabelFromSite(label);
            }
        }
        public async Task<List<AlsalioMultiSelectItem<LabelItemDto>>> FetchLabelData(string searchText, int pageSize)
        {
            // Only the projection below is inside the try, so a failure of this list call reaches
            // the caller. A null or empty item list yields an empty result.
            var labels = await OrgService.Api.Label["Site"].ListAsync(new LabelQueryDto() { Search = searchText, PageSize = pageSize });
            try
            {
                if (labels != null && labels?.Items != null && labels.Items?.Count > 0)
                {
                    return labels.Items.Select(label =>
                    {
                        // Every returned label is marked valid and displayed by its LabelName.
                        return new AlsalioMultiSelectItem<LabelItemDto>
                        {
                            IsValid = true,
                            Item = label,
                            Name = label.LabelName
                        };
                    })
                    .ToList();
                }

            }
            catch (Exception) { }
            return [];
        }
        private async Task<bool> AssignLabelToSite(LabelItemDto labelItemDto)
        {
            try
            {
                await OrgService.Api.Site[Nmi!].AddLabel(labelItemDto);
                // Reloads the whole site record so its label list includes the new label. If that
                // reload fails, an empty DTO is stored and the success message is still shown
                // after the failure message.
                _siteData = await LoadSiteDataAsync();
                SnackBar.ShowSnackBar("Label Assigned Successfully",Severity.Success);
                return true;
            }
            catch (Exception e)
            {
                // A server message containing "Validation failed" gets a hint about label
                // formatting, and any other error gets the generic text. Either way the method
                // returns false.
                SnackBar.ShowSnackBar(e.Message.Contains("Validation failed")?"Please Remove Brackets, Parentheses, Punctuation, and Any Extra Spaces at the Start or End.":"Failed to assign the label to the site", Severity.Error);
                return false;
            }
        }
        private async Task<bool> RemoveLabelFromSite(LabelItemDto labelItemDto)
        {
            try
            {
                await OrgService?.Api.Site[Nmi!].DeleteLabel(labelItemDto.LabelName)!;
                _siteData = await LoadSiteDataAsync();
                SnackBar.ShowSnackBar("Label Deleted Successfully", Severity.Success);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                SnackBar.ShowSnackBar("Failed to remove the label from the site", Severity.Error);
                return false;
            }
        }
        private async Task<bool> OnLabelChange(LabelItemDto label, bool isAdd)
        {
            // The guards run before either branch. A missing org code, service, label or Nmi, and
            // then an empty label name, each show an error and return false without calling the
            // API.
            if (string.IsNullOrWhiteSpace(OrgCode) || OrgService == null || label == null || Nmi == null)
            {
                SnackBar.ShowSnackBar("Something went wrong!!",Severity.Error);
                return false;
            }
            if (string.IsNullOrEmpty(label.LabelName))
            {
                SnackBar.ShowSnackBar("Label Name can not be empty.Please contact support",Severity.Error);
                return false;
            }
            // True assigns the label and false removes it. Both return whether the server call
            // itself succeeded, whatever happens in the reload that follows.
            if (isAdd)
            {
                return await AssignLabelToSite(label);
            }
            else
            {
                return await RemoveLabelFromSite(label);
            }
        }
        private async Task OnSecuredAccessAsync(OrgService orgService)
        {
            OrgService = orgService;
            // The notes tab offers edit and delete on the signed-in user's own notes (noted by e-mail).
            _loginUser = orgService.UserDataDto.Email;
            _title = "Site: " + Nmi;
            // The site record is loaded only while _siteData is null, so later calls reuse it. The
            // address and config data are copied from the record only at that point.
            if (_siteData == null)
            {
                _siteData = await LoadSiteDataAsync();
                _address = _siteData.SiteAddress;
                _siteConfigData = _siteData.ConfigData;
            }
            // Gives the tab components callbacks to open the account page or to switch tabs within
            // this page.
            _portalSiteTabParameters = new PortalSiteTabParameters
            {
                NavigateToPage = OnAccountsClick,
                NavigateToSiteTab = ChangeActiveTab
            };
            // Unlike the site load, this runs on every call, so meter data is refetched each time
            // this method runs.
            _dataFrame = await LoadMeterDataAsync() ?? default!;
            // Points at the same frame object rather than running a separate query.
            _dataFrameMonthly = _dataFrame;
            _tabPageUrl = "/Org/" + OrgCode + "/Site/" + Nmi;
        }
    }
}
