/*
 * Shows one event, chosen by the integer id in the route, to administrators. When parameters are
 * set, LoadDetails fetches the event from the portal service, maps it to a view model and copies
 * seven of its fields into a label-to-value dictionary. BuildRenderTree shows that dictionary as a
 * table and shows the event's payload as JSON in a tab, or an error message in its place. After
 * each render, and whenever the active tab changes, the page's JavaScript function
 * highlightCodeBlock is invoked. The loaded view model's event id is kept, so repeated parameter
 * sets for the same event do not fetch again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Event;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Events;

/// <summary>
/// Both attributes apply, so the user must be authenticated and hold the AlsalioAdmin role.
/// </summary>
[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
[Layout(typeof(MainLayout))]
[Route("/Orgs/Events/{EventId:int}")]
public class EventDetails : MenuPageComponentBase
{
    /// <summary>
    /// Stays null until SetEventBreadCrumbs assigns it after a render other than the first; the
    /// breadcrumb control receives whatever value it holds at render time.
    /// </summary>
    private List<BreadcrumbItem>? _breadcrumbs;
    /// <summary>
    /// Holds the last loaded event; its EventId is compared with the route's EventId to decide
    /// whether LoadDetails fetches again.
    /// </summary>
    private EventDetailViewModel _eventDetailDataView = new();

    /// <summary>
    /// Maps a row label to its value for the label/value table. AdditionalInfo is always null here,
    /// and insertion order gives the order in which rows are added.
    /// </summary>
    private readonly Dictionary<string, (string Value, string? AdditionalInfo)> _dataDictionary = new();

    /// <summary>
    /// An empty string means no error; any other text replaces the payload code block with an error
    /// display.
    /// </summary>
    private string _errorMessage = string.Empty;

    /// <summary>
    /// The injected services are declared nullable, so each use checks for null or tolerates it.
    /// </summary>
    [Inject] public NavigationManager? NavigationManager { get; set; }

    [Inject] public IDialogService? DialogService { get; set; }

    [Inject] public ISnackbar? SnackBar { get; set; }

    [Inject] public IJSRuntime? JsInterop { get; set; }

    /// <summary>
    /// Bound from the {EventId:int} route segment. The constraint accepts any integer, but
    /// LoadDetails acts only on positive values.
    /// </summary>
    [Parameter]
    public int EventId { get; set; }

    /// <summary>
    /// The details load in OnParametersSetAsync, which also runs when the route's id changes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Does no loading of its own.
        await base.OnInitializedAsync();
        // Requests a render once base initialization completes.
        StateHasChanged();
    }

    /// <summary>
    /// Runs on first load and again whenever the route's EventId changes, so navigating from one
    /// event to another reloads the details.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Runs before the base call, so any base logic sees the newly loaded data.
        await LoadDetails();
        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Breadcrumbs are rebuilt after each render except the first. Highlighting runs after every
    /// render, because the payload element may have been recreated.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            SetEventBreadCrumbs();
        }

        await base.OnAfterRenderAsync(firstRender);
        await HighlightCodeBlock();
    }

    /// <summary>
    /// With force false, a reload for the event already shown is skipped. For example, if 7 is
    /// loaded and EventId becomes 9, the details are fetched again.
    /// </summary>
    private async Task LoadDetails(bool force = false)
    {
        // For zero or negative ids nothing happens: the table, the error message and the view
        // model keep their previous values.
        if (EventId > 0)
        {
            // If a fetch fails, the view model keeps its previous EventId, so a later parameter
            // set for the same id tries the fetch again.
            if (!force && _eventDetailDataView.EventId == EventId) return;

            // Clearing before the fetch leaves the table empty if the fetch throws.
            _dataDictionary.Clear();
            _errorMessage = string.Empty;

            try
            {
                var details = await PortalService.Core.Event[EventId].DataAsync();
                // Falls back to an empty view model when the mapping returns null, so the
                // dictionary additions below still have an object to read from.
                _eventDetailDataView = details.ToEventDetailViewModel() ?? new EventDetailViewModel();
                // Dictionary.Add throws on an existing key, so the dictionary is cleared above
                // before a forced reload or another event fills it again.
                _dataDictionary.Add("Event Name", (_eventDetailDataView.EventName,null));
                _dataDictionary.Add("Organization Code", (_eventDetailDataView.OrgCode,null));
                _dataDictionary.Add("Entity", (_eventDetailDataView.Entity,null));
                _dataDictionary.Add("Status Code", (_eventDetailDataView.Level,null));
                // ReferenceId is converted to text because every dictionary value is a string.
                _dataDictionary.Add("Reference Id", (_eventDetailDataView.ReferenceId.ToString(),null));
                _dataDictionary.Add("Timestamp", (_eventDetailDataView.TimeStamp,null));
                _dataDictionary.Add("Description", (_eventDetailDataView.Description,null));
                // The table is still filled; only the payload tab shows the message.
                if (string.IsNullOrEmpty(_eventDetailDataView.Payload))
                {
                    _errorMessage = "Sorry! Payload is empty for this event";
                }
                // Triggers a render with the new table and payload, because the fetch completes
                // asynchronously.
                StateHasChanged();
            }
            catch (Exception)
            {
                // Any exception from the fetch, the mapping or the additions ends here. Additions
                // made before the failure remain in the dictionary.
                _errorMessage = "Error fetching the event details";
            }
        }
    }


    /// <summary>
    /// The Home link comes from the navigation extension and is null if no NavigationManager was
    /// injected. The last item points to the current event and is passed true, which marks it
    /// disabled.
    /// </summary>
    private void SetEventBreadCrumbs()
    {
        _breadcrumbs = new List<BreadcrumbItem>
        {
            new("Home", NavigationManager?.GetOrgUrl("/Home")),
            new("Events", "/Orgs/Events"),
            new("Event details", $"/Orgs/Events/{EventId}", true)
        };
    }

    /// <summary>
    /// Invokes highlightCodeBlock in the browser. It is skipped when no JS runtime was injected,
    /// and it is called both after renders and on tab changes.
    /// </summary>
    private async Task HighlightCodeBlock()
    {
        if (JsInterop != null)
        {
            await JsInterop.InvokeVoidAsync("highlightCodeBlock");
        }
    }

    /// <summary>
    /// Lays out a container holding the breadcrumbs, the page title, and a paper panel. The panel
    /// holds a details card and a tabbed card with the payload.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioContainer>(0);
        __builder.AddAttribute(1, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioBreadCrumb>(2);
            // Passes the current breadcrumb list, which is null before SetEventBreadCrumbs has
            // run.
            __builder2.AddComponentParameter(3, "Breadcrumbs", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.List<global::MudBlazor.BreadcrumbItem>?>(_breadcrumbs));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(4, "\r\n    ");
            __builder2.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioPageTitle>(5);
            __builder2.AddComponentParameter(6, "Title", "Event Details");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(7, "\r\n    ");
            __builder2.OpenComponent<global::MudBlazor.MudPaper>(8);
            __builder2.AddComponentParameter(9, "Style", "padding: 20px; margin-top: 20px;");
            __builder2.AddAttribute(10, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
            {
                __builder3.OpenComponent<global::BraroLio.Portal.Client.Components.Pages.AlsalioDashboardCard>(11);
                __builder3.AddComponentParameter(12, "Height", "250px");
                __builder3.AddComponentParameter(13, "Title", "Event Details");
                __builder3.AddComponentParameter(14, "Style", "background-color: #FAFAFA; padding: 4px");
                __builder3.AddAttribute(15, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.OpenElement(16, "div");
                    __builder4.AddAttribute(17, "style", "margin-top:10px");
                    __builder4.OpenComponent<global::BraroLio.Portal.Controls.AlsalioLabelValuePair>(18);
                    __builder4.AddComponentParameter(19, "Table", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    // Passes the same dictionary instance, whose contents LoadDetails replaces in
                    // place.
                    __builder4.AddComponentParameter(20, "DataDictionary", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Collections.Generic.Dictionary<string, (string Value, string? AdditionalInfo)>>(_dataDictionary));
                    __builder4.CloseComponent();
                    __builder4.CloseElement();
                }
        ));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(21, "\r\n        ");
                __builder3.OpenComponent<global::MudBlazor.MudCard>(22);
                __builder3.AddComponentParameter(23, "Style", "margin-top: 1rem");
                __builder3.AddAttribute(24, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder4) =>
                {
                    __builder4.OpenComponent<global::MudBlazor.MudTabs>(25);
                    __builder4.AddComponentParameter(26, "Outlined", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    // Switching tabs calls HighlightCodeBlock, so content in a newly shown panel
                    // is highlighted.
                    __builder4.AddComponentParameter(27, "ActivePanelIndexChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<int>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int>(this, HighlightCodeBlock)));
                    __builder4.AddAttribute(28, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder5) =>
                    {
                        __builder5.OpenComponent<global::MudBlazor.MudCardContent>(29);
                        __builder5.AddAttribute(30, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder6) =>
                        {
                            __builder6.OpenComponent<global::MudBlazor.MudTabPanel>(31);
                            __builder6.AddComponentParameter(32, "Text", "Payload");
                            __builder6.AddComponentParameter(33, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M19,3H5C3.9,3,3,3.9,3,5v14c0,1.1,0.9,2,2,2h14c1.1,0,2-0.9,2-2V5C21,3.9,20.1,3,19,3z M11,17H7v-4h4V17z M11,11H7V7h4V11 z M17,17h-4v-4h4V17z M17,11h-4V7h4V11z\"/></g></g>"));
                            __builder6.AddComponentParameter(34, "data-cy-ref", "alsalio-portal-tab-event-detail-payload");
                            __builder6.AddAttribute(35, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder7) =>
                            {
                                __builder7.OpenElement(36, "pre");
                                __builder7.AddAttribute(37, "style", "overflow: auto; width:100%; height: 500px;");
                                // Either the error display or the JSON code block fills the
                                // scrollable pre area, never both.
                                if (!string.IsNullOrEmpty(_errorMessage))
                                {
                                    __builder7.OpenElement(38, "div");
                                    __builder7.AddAttribute(39, "style", "display:flex; align-items:center; justify-content:center; width:100%; height:100%; background-color:trasparent");
                                    __builder7.OpenComponent<global::BraroLio.Portal.Controls.GeneralControls.AlsalioErrorMessage>(40);
                                    __builder7.AddComponentParameter(41, "Message", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_errorMessage));
                                    __builder7.AddComponentParameter(42, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::BraroLio.Portal.Controls.GeneralControls.AlsalioErrorMessage.ErrorSize>(global::BraroLio.Portal.Controls.GeneralControls.AlsalioErrorMessage.ErrorSize.Large));
                                    __builder7.CloseComponent();
                                    __builder7.CloseElement();
                                }
                                else
                                {
                                    __builder7.OpenElement(43, "code");
                                    // Keyed by event, so a new event gets a new element: the highlighting
                                    // replaces the element's content, which Blazor then no longer updates.
                                    __builder7.SetKey(_eventDetailDataView.EventId);
                                    __builder7.AddAttribute(44, "class", "language-json");
                                    // The payload is added as text content, so its characters are
                                    // encoded and the JSON appears literally rather than as
                                    // markup.
                                    __builder7.AddContent(45, _eventDetailDataView.Payload);
                                    __builder7.CloseElement();
                                }
                                __builder7.CloseElement();
                            }
                ));
                            __builder6.CloseComponent();
                        }
            ));
                        __builder5.CloseComponent();
                    }
        ));
                    __builder4.CloseComponent();
                }
    ));
                __builder3.CloseComponent();
            }
    ));
            __builder2.CloseComponent();
        }
    ));
        __builder.CloseComponent();
    }
}
