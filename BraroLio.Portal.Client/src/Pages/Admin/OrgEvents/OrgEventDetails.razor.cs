/*
 * Shows the details of one organization event to admin users. Each time parameters are set,
 * LoadDetails fetches the event through PortalService, but only when the route's EventId differs
 * from the loaded one or a reload is forced. It maps the result to a view model and sets or clears
 * a page error flag. After each render except the first, the breadcrumb trail is rebuilt with the
 * loaded event name. Every render then asks JavaScript to run highlightCodeBlock.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioForm.FormHeader;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Event;

namespace BraroLio.Portal.Client.Pages.Admin.OrgEvents;

[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
[Route("/Org/{OrgCode}/Events/{EventId:int}")]
public partial class OrgEventDetails : MenuPageComponentBase
{
    #region Component Life cycle

    protected override async Task OnInitializedAsync()
    {
        _headerParams = new AlsalioFormHeaderparams
        {
            Title = "Event Details",
            IsSearchEnabled = false,
            IsToolBarEnabled = false,
        };
        await base.OnInitializedAsync();
        StateHasChanged();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Loading here rather than at initialization lets a reused component fetch again when
        // navigation changes EventId.
        await LoadDetails();
        await base.OnParametersSetAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Breadcrumbs are set only on later renders, so a name from a finished load can be
        // included.
        if (!firstRender)
        {
            SetEventBreadCrumbs(_eventDetailDataView?.EventName);
        }
        await base.OnAfterRenderAsync(firstRender);
        await HighlightCodeBlock();
    }
    #endregion

    #region Inject Components
    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    public IDialogService DialogService { get; set; } = null!;
    [Inject]
    public ISnackbar SnackBar { get; set; } = null!;
    [Inject]
    public IJSRuntime JsInterop { get; set; } = null!;
    #endregion

    #region Parameters
    [Parameter]
    public int EventId { get; set; }
    #endregion

    #region Component Private Variables
    private readonly List<(string text, EventCallback eventCallback)> _buttons = new();
    private EventDetailViewModel _eventDetailDataView = new EventDetailViewModel();
    private AlsalioFormHeaderparams _headerParams = new AlsalioFormHeaderparams();
    private bool _pageError = false;
    private string _pageErrorMessage = string.Empty;
    #endregion

    #region Component Private Methods
    private async Task<bool> LoadDetails(bool force = false)
    {
        if (EventId > 0)
        {
            // Example: with event 5 loaded, a repeat EventId 5 skips the fetch, while EventId 7 or
            // force true fetches again; a zero or negative EventId skips loading and returns true.
            if (force || _eventDetailDataView.EventId != EventId)
            {

                try
                {
                    var eDto = await PortalService
                        .Org[OrgCode]
                        .Event[EventId]
                        .DataAsync();

                    // A null result is replaced by an empty view model instead of leaving the
                    // previous event shown.
                    _eventDetailDataView = eDto?.ToEventDetailViewModel() ?? new EventDetailViewModel();
                    ResetPageError();
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    SnackBar.ShowSnackBarError($"{ex.Message ?? "Error loading the event."}", "mud-snackbar-location-top-center");
                    SetPageError($"Error loading the event [{EventId}].");
                    // The earlier view model stays untouched on failure, so previously loaded data
                    // remains alongside the error.
                    return false;
                }
            }
        }
        return true;
    }

    private void SetEventBreadCrumbs(string? eventName = null)
    {
        // Links use the org code held by AppNotifier, not the route's OrgCode; Admin is a disabled
        // crumb with no link.
        List<BreadcrumbItem> items =
        [
            new BreadcrumbItem("Home", $"/Orgs/{AppNotifier?.CurrentOrgCode}/Home"),
            new BreadcrumbItem("Admin", null, disabled: true),
            new BreadcrumbItem("Events", $"/Org/{AppNotifier?.CurrentOrgCode}/Events"),
        ];
        if (!string.IsNullOrEmpty(eventName))
        {
            // The event name is added as a final disabled crumb only when it is non-empty.
            items.Add(new BreadcrumbItem($"{eventName}", null, disabled: true));
        }

        AppNotifier?.UpdateBreadcrumb(items);
        AppNotifier?.SetBreadcrumbVisibility(false);
    }
    private void SetPageError(string message)
    {
        _pageError = true;
        _pageErrorMessage = message;
    }
    private void ResetPageError()
    {
        _pageError = false;
        _pageErrorMessage = string.Empty;
    }
    private async Task HighlightCodeBlock()
    {
        if (JsInterop != null)
        {
            await JsInterop.InvokeVoidAsync("highlightCodeBlock");
        }
    }
    #endregion
}
