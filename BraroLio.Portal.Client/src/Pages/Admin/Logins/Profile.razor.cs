/*
 * Shows the signed-in user's own profile inside an organisation's route, with the render tree
 * written in C# instead of markup. When parameters arrive, it awaits the cascaded org service and
 * loads the login data for the current login id through the memory-cache API. It turns that data
 * into the shared _profile display object and builds the tab list: Profile, then Organisations
 * only when the login has more than one org, then Events and Alerts. The header and every tab
 * lambda read _profile and the other fields when they render, not when the tabs are built. The
 * Events tab gets GetEventItems as its fetch callback, which puts the profile's user identifier on
 * each query.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Components.UI.ProfileNew;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Logins
{
    /// <summary>
    /// The orgCode route segment binds to the OrgCode parameter, because Blazor matches route
    /// parameters to properties without regard to case.
    /// </summary>
    [Authorize]
    [Route("/org/{orgCode}/Profile")]
    public class Profile : ComponentBase
    {

        /// <summary>
        /// Supplies the MemoryCacheApi that OnParametersSetAsync uses to load the login data.
        /// </summary>
        [Inject]
        private AlsalioPortalService PortalService { get; set; } = null!;
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;
        [Inject]
        private AlsalioPortalService AlsalioPortalService { get; set; } = null!;
        /// <summary>
        /// Cascaded task that resolves to the org service. When the task itself is null, loading
        /// stops early and _isLoading stays true, so the panel keeps showing its loading state.
        /// </summary>
        [CascadingParameter]
        public Task<OrgService?>? OrgServiceProvider { get; set; }
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;
        [CascadingParameter]
        public required MudTheme Theme { get; set; }
        private OrgService? _orgService;
        /// <summary>
        /// Starts as an empty display object, so the header can read Name, UserName and the flags
        /// before any data has loaded.
        /// </summary>
        private CommonUserProfile.UserDisplay _profile = new CommonUserProfile.UserDisplay();
        /// <summary>
        /// Replaced with a new list on each load. Because the panel gets the list reference, the
        /// next render passes it the new list.
        /// </summary>
        private List<AlsalioRightPanelDetailView.TabView> TabViews { get; set; } = [];
        /// <summary>
        /// Holds null! until it is set from the login data. It is read only inside the
        /// Organisations tab lambda, which is created after that assignment.
        /// </summary>
        private List<LoginDataDto.LoginOrgUser> DisplayOrgList { get; set; } = null!;
        private bool _isLoading = true;
        private List<BraroLio.Portal.Client.ViewModel.Event.EventViewModel> _eventItems = [];

        /// <summary>
        /// Sequence numbers must stay fixed for each source position so the renderer can diff
        /// between renders. Gaps such as 3, 8 and 21 are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "My Profile");
            }));
            builder.CloseComponent();

            builder.OpenComponent<AlsalioContainer>(4);
            builder.AddComponentParameter(5, "Class", "pt-0");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<AlsalioBreadCrumbAuto>(7);
                container.CloseComponent();

                container.OpenComponent<AlsalioRightPanelDetailView>(9);
                // The panel gets the loading flag and the current TabViews list, so it shows tabs
                // only once OnParametersSetAsync has set the flag to false.
                container.AddComponentParameter(10, "Loading", _isLoading);
                container.AddComponentParameter(11, "EnableHeader", true);
                container.AddComponentParameter(12, "Type", AlsalioRightPanelDetailView.DetailViewType.TabView);
                container.AddComponentParameter(13, "TabList", TabViews);
                container.AddAttribute(14, "HeaderTemplate", (RenderFragment)(header =>
                {
                    header.OpenComponent<MudItem>(15);
                    header.AddAttribute(16, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<AlsalioPageTitle>(17);
                        item.AddComponentParameter(18, "ChangePageTitle", false);
                        item.AddComponentParameter(19, "Title", _profile.Name);
                        item.AddComponentParameter(20, "SubTitle", _profile.UserName);
                        item.CloseComponent();

                        item.OpenComponent<AlsalioText>(22);
                        item.AddComponentParameter(23, "Typo", Typo.body2);
                        item.AddComponentParameter(24, "FontWeight", TextFontWeight.SemiBold);
                        item.AddComponentParameter(25, "ThemeColor", Theme?.PaletteLight.TextSecondary);
                        item.AddAttribute(26, "ChildContent", (RenderFragment)(text =>
                        {
                            // Plain string concatenation, so an empty LastLogin shows only the
                            // label.
                            text.AddContent(27, "Last Login: " + _profile.LastLogin);
                        }));
                        item.CloseComponent();

                        item.OpenComponent<AlsalioTitleChip>(29);
                        // Each chip gets one boolean flag from the profile together with a fixed
                        // label and colour.
                        item.AddComponentParameter(30, "Value", _profile.IsAdmin);
                        item.AddComponentParameter(31, "Text", "Admin");
                        item.AddComponentParameter(32, "Color", Color.Success);
                        item.CloseComponent();

                        item.OpenComponent<AlsalioTitleChip>(34);
                        item.AddComponentParameter(35, "Value", _profile.IsOwner);
                        item.AddComponentParameter(36, "Text", "Owner");
                        item.AddComponentParameter(37, "Color", Color.Success);
                        item.CloseComponent();

                        item.OpenComponent<AlsalioTitleChip>(39);
                        item.AddComponentParameter(40, "Value", _profile.IsError);
                        item.AddComponentParameter(41, "Text", "INVALID");
                        item.AddComponentParameter(42, "Color", Color.Error);
                        item.CloseComponent();

                        item.OpenComponent<AlsalioTitleChip>(44);
                        item.AddComponentParameter(45, "Value", _profile.IsSuperAdmin);
                        item.AddComponentParameter(46, "Text", "Alsalio Admin");
                        item.AddComponentParameter(47, "Color", Color.Success);
                        item.CloseComponent();
                    }));
                    header.CloseComponent();
                }));
                container.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs again on every parameter change, such as a new orgCode in the route, so the whole
        /// load and the tab list are rebuilt.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            if (OrgServiceProvider == null) return;
            _orgService = await OrgServiceProvider;

            if (_orgService != null)
            {
                var myUserData = _orgService.UserDataDto;
                
                // A login id of 0 ends loading with the empty profile and no tabs.
                if(myUserData.LoginId == 0)
                {
                    _isLoading = false;
                    return;
                }
                // The login id is passed as its string form, the key this API takes.
                var loginData = await PortalService.MemoryCacheApi.MyLoginData(myUserData.LoginId.ToString(), false);
               

                _profile = (CommonUserProfile.UserDisplay)loginData;
                DisplayOrgList = loginData.Orgs;


                // Set after the cast so the shown login user name comes from the current claims
                // principal, not from the loaded data.
                _profile.LoginUserName = _orgService.ClaimsPrincipal.Name();

                // Must follow the _profile assignment, because GetEventItems copies
                // _profile.UserIdentifier into the shared _eventQuery before it calls the API.
                _eventItems = await GetEventItems(_eventQuery);
                
                TabViews = [
                    new AlsalioRightPanelDetailView.TabView
                    {
                        Label = "Profile",
                        Component = builder =>
                        {
                            builder.OpenComponent<CommonUserProfile>(0);
                            builder.AddAttribute(1, nameof(CommonUserProfile.ContentType), ProfileContentType.MyProfile);
                            builder.AddAttribute(2, nameof(CommonUserProfile.DisplayUser), _profile);
                            builder.AddAttribute(3, nameof(CommonUserProfile.EnableHeader), true);
                            builder.CloseComponent();
                        }
                    }
                ];

                // Example: a login in one org gets three tabs (Profile, Events, Alerts), while a
                // login in two orgs also gets Organisations as the second tab.
                if (DisplayOrgList.Count > 1)
                {
                    TabViews.Add(new AlsalioRightPanelDetailView.TabView
                    {
                        Label = "Organisations",
                        Component = builder =>
                        {
                            builder.OpenComponent<CommonOrgAssignComponent>(0);
                            // These attribute names come from CommonUserProfile members, so they
                            // bind only if CommonOrgAssignComponent has parameters with the same
                            // names.
                            builder.AddAttribute(1, nameof(CommonUserProfile.ContentType), ProfileContentType.MyProfile);
                            builder.AddAttribute(2, nameof(CommonUserProfile.DisplayUser), _profile);
                            builder.AddAttribute(3, nameof(CommonOrgAssignComponent.OrgList), DisplayOrgList);
                            builder.CloseComponent();
                        }
                    });
                }

                TabViews.Add(new AlsalioRightPanelDetailView.TabView
                {
                    Label = "Events",
                    Component = builder =>
                    {
                        builder.OpenComponent<CommonEventDataGrid>(0);
                        builder.AddAttribute(1, nameof(CommonEventDataGrid.DisplayUser), _profile);
                        // The cast gives the method group a concrete delegate type, so the grid
                        // gets a callback it can call with its own queries.
                        builder.AddAttribute(2, nameof(CommonEventDataGrid.OnFetchEvents), (Func<EventQueryDto, Task<List<BraroLio.Portal.Client.ViewModel.Event.EventViewModel>>>)GetEventItems);
                        builder.CloseComponent();
                    }
                });

                TabViews.Add(new AlsalioRightPanelDetailView.TabView
                {
                    Label = "Alerts",
                    Component = builder =>
                    {
                        builder.OpenComponent<CommonAlert>(0);
                        builder.AddAttribute(1, nameof(CommonAlert.DisplayUser), _profile);
                        builder.CloseComponent();
                    }
                });

                // Cleared only after every tab exists, so the panel never renders a partly built
                // list.
                _isLoading = false;
            }
        }

        /// <summary>
        /// Fills in the user identifier on the caller's query object, changing it in place, and
        /// then lists events through the org API. It returns an empty list when there is no org
        /// service or no items came back.
        /// </summary>
        private async Task<List<BraroLio.Portal.Client.ViewModel.Event.EventViewModel>> GetEventItems(EventQueryDto eventQuery)
        {
            if (_orgService != null)
            {
                eventQuery.UserIdentifier = _profile.UserIdentifier;
                var response = await _orgService.Api.Event.ListAsync(eventQuery);
               
                // Both checks must pass. For example, TotalCount 25 with an empty Items page, as
                // when asking past the last page, gives an empty list.
                if(response.TotalCount != 0 && response.Items.Count > 0)
                {
                    var result = response.Items.Select(r => r.ToEventViewModel()).ToList();

                    if(result != null && result.Any())
                    {
                        return result;
                    }
                }
            }
            return [];
        }

        /// <summary>
        /// Shared default query for page 1 at the largest allowed page size. GetEventItems sets its
        /// UserIdentifier on each initial load.
        /// </summary>
        public EventQueryDto _eventQuery = new EventQueryDto
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };
    }
}
