/*
 * Renders the trader's detail page for one nomination and drives its workflow. OnInitializedAsync
 * awaits the cascading OrgService, builds the breadcrumbs, loads the nomination through
 * GetDataAsync and then loads the pickable traders. OnParametersSetAsync re-reads the comment and
 * history permissions and reloads when the route's nomination number changes. _nominationDto is
 * the shared state: the computed properties, the status buttons and every section are derived from
 * it at render time. Status changes, assignment, the counter-offer update and the dialogs all
 * either reload through GetDataAsync or swap in a returned DTO through NominationDtoChanged. The
 * markup is built by hand in BuildRenderTree and the Render* helpers.
 */
using System.Linq.Expressions;
using Common.Exceptions.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;
using BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Models;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations;

/// <summary>
/// The route binds OrgCode and NominationNumber from the URL. Only authenticated users reach the
/// page, and AlsalioSecurePage in the render tree further limits the form to users with read
/// access.
/// </summary>
[Authorize()]
[Layout(typeof(MainLayout))]
[Route("/org/{OrgCode}/Nomination/{NominationNumber}")]
public class NominationDetails : ComponentBase
{
    /// <summary>
    /// Rebuilt by BuildBreadCrumbs whenever the page loads a nomination number, because the last
    /// crumb shows that number as plain text.
    /// </summary>
    private List<BreadcrumbItem> _breadCrumbs { get; set; } = new List<BreadcrumbItem>();
    private AlsalioDataGrid<ChildNominationDto> _childNominationGrid = new AlsalioDataGrid<ChildNominationDto>();
    /// <summary>
    /// Starts as a placeholder instance and is replaced by the component reference captured when
    /// the Partial Acceptance grid renders.
    /// </summary>
    private AlsalioDataGrid<NominationOfferItemDto> _partialAcceptanceGrid = new AlsalioDataGrid<NominationOfferItemDto>();
    /// <summary>
    /// Starts as a placeholder instance and is replaced by the component reference captured when
    /// the Counter Offer grid renders.
    /// </summary>
    private AlsalioDataGrid<NominationOfferItemDto> _nominationOfferGrid = new AlsalioDataGrid<NominationOfferItemDto>();
    private AlsalioDataGrid<HistoryDto> _historyGrid = new AlsalioDataGrid<HistoryDto>();
    /// <summary>
    /// Users who belong to any PpTrader group, filled by GetAvailableTraders. It is the search
    /// source for both autocompletes. While it is empty, moving the nomination to Acknowledged is
    /// refused.
    /// </summary>
    private UserItemDto[] _availableOrgTraders = Array.Empty<UserItemDto>();
    /// <summary>
    /// Value bound to the "Assigned to" autocomplete. It stays an empty UserItemDto when the
    /// nomination has no assignee or the user lookup finds nobody.
    /// </summary>
    private UserItemDto _selectedAssignee = new UserItemDto();
    /// <summary>
    /// Set by GetDataAsync only, to true for New, Requested and Acknowledged. It decides whether
    /// the "Edit Volume/Price" button is rendered at all.
    /// </summary>
    private bool _canEditVolumeOrPrice;
    /// <summary>
    /// When non-empty, this text is shown in an error alert under the "Assigned to" field.
    /// UpdateNominationStatusAsync sets it, and a successful status change, an assignment or a
    /// switch to another nomination clears it.
    /// </summary>
    private string _assigneeErrorMessage = string.Empty;
    /// <summary>
    /// This flag and the next two are re-read from OrgService on every parameter set. They decide
    /// whether the Comments and History sections render.
    /// </summary>
    private bool _showComments;
    private bool _writeComments;
    private bool _showHistory;
    /// <summary>
    /// Customer picked for the counter offer. GetDataAsync seeds it from the first offer item's
    /// Assignee, and OnExtendOfferInfoAsync copies its UserId onto every offer item.
    /// </summary>
    private UserItemDto? _selectedCustomerForOffer;
    /// <summary>
    /// One value edited by two pickers: the date picker replaces the calendar date and keeps the
    /// time, and the time picker replaces the time and keeps the date. GetDataAsync seeds it from
    /// the first offer item.
    /// </summary>
    private DateTime? _extendResponseDateTime;
    /// <summary>
    /// Number passed to the last GetDataAsync call, null until the first load. OnParametersSetAsync
    /// compares it with NominationNumber to detect navigation to another nomination while this
    /// component instance is reused.
    /// </summary>
    private string? _loadedNominationNumber;

    /// <summary>
    /// Gets or sets the org code for the organization.
    /// </summary>
    [Parameter]
    public required string OrgCode { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the nomination number for nomination. (We only have|used nomination number here)
    /// </summary>
    [Parameter]
    public string NominationNumber { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the <see cref="Task"/> <see cref="OrgService"/> provider.
    /// </summary>
    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }

    /// <summary>
    /// Gets or sets the snackbar component.
    /// </summary>
    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    #region Dependencies

    /// <summary>
    /// Gets or sets the <see cref="NavigationManager"/>.
    /// </summary>
    [Inject]
    private NavigationManager? _navManager { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="IDialogService"/>.
    /// </summary>
    [Inject]
    protected IDialogService? Dialog { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="OrgService"/>.
    /// </summary>
    private OrgService _orgService { get; set; } = default!;

    #endregion

    /// <summary>
    ///     Gets or sets the nomination DTO.
    /// </summary>
    private ContractNominationDataDto? _nominationDto { get; set; }

    /// <summary>
    ///     Gets a value indicating whether the product type is EC.
    /// </summary>
    private bool IsECProductType => _nominationDto != null &&
                                    ProductTypeDtoHelper.IsECProductType(
                                        _nominationDto.PurchaseContractProductType);

    /// <summary>
    ///  Gets or sets a value indicating whether the component is loading.
    /// </summary>
    private bool _loading { get; set; }

    /// <summary>
    /// Gets a value indicating whether the editable field should be disabled.
    /// </summary>
    private bool _shouldDisableEditableField => _nominationDto is
        {
            // Editable fields are disabled while the nomination is in review or under either lock
            // level. A null _nominationDto matches none of the patterns, so fields count as
            // enabled before the data arrives.
            NominationStatusId: NominationStatusEnum.InReview
        }
        or
        {
            NominationLockedStatusId: NominationLockedStatusEnum.SoftLocked
        }
        or
        {
            NominationLockedStatusId: NominationLockedStatusEnum.Locked
        };

    /// <summary>
    /// Gets a value indicating whether the assigned to field should be disabled.
    /// </summary>
    private bool _shouldDisableAssignedToField => _nominationDto is
        {
            // Unlike the editable fields, the assignee can still be changed while the nomination
            // is in review. Only a soft or full lock disables it.
            NominationLockedStatusId: NominationLockedStatusEnum.SoftLocked
        }
        or
        {
            NominationLockedStatusId: NominationLockedStatusEnum.Locked
        };

    /// <summary>
    /// Gets a value indicating whether the status buttons should be disabled.
    /// </summary>
    private bool _shouldDisableUpdateStatusButton => _nominationDto is
        {
            // Only a full lock disables the status buttons. A soft lock still allows status
            // changes even though it disables the fields and the assignee.
            NominationLockedStatusId: NominationLockedStatusEnum.Locked
        };

    /// <summary>
    /// Gets the partial acceptance items.
    /// </summary>
    private List<NominationOfferItemDto>? PartialAcceptanceItems =>
        _nominationDto?.NominationOfferItems?.Where(it => it.AcceptedVolume > 0)
            .ToList();

    /// <summary>
    /// Gets the offer items.
    /// </summary>
    private List<NominationOfferItemDto>? OfferItems =>
        _nominationDto?.NominationOfferItems?.Where(it => it.OfferVolume > 0)
            .ToList();


    /// <summary>
    /// Gets the value indicating whether the offer can be edited.
    /// </summary>
    private bool AllowEditOffer => OfferItems != null && OfferItems.Any()
        ? OfferItems.All(it => it.Accepted == null &&
                               it.CreatedUtc >= DateTime.UtcNow.AddMinutes(-2))
        : false;

    /// <summary>
    /// Gets the value indicating whether the offer can be accepted.
    /// </summary>
    private bool AllowAcceptOffer => OfferItems != null && OfferItems.Any()
        ? OfferItems.All(it => it.Accepted is null)
        : false;


    /// <summary>
    /// Gets the value indicating whether the process counter offer button should be hidden.
    /// </summary>
    private bool ShouldHideProcessCounterOfferButton =>
        _nominationDto?.NominationStatusId == NominationStatusEnum.CounterOffered;


    /// <summary>
    /// Each step depends on the one before it. Without a cascading provider, or when the provider
    /// yields null, the method returns before anything is loaded. Otherwise the breadcrumbs are
    /// built, the nomination is loaded, and the trader list is fetched last.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
        if (_orgService is null)
        {
            return;
        }

        // The breadcrumbs are built only for a non-empty route number. With an empty number the
        // trail stays empty.
        if (!string.IsNullOrEmpty(NominationNumber))
        {
            _breadCrumbs = BuildBreadCrumbs();
        }

        await GetDataAsync();
        await GetAvailableTraders();
    }

    /// <summary>
    /// Runs after OnInitializedAsync on first render and again whenever the route parameters
    /// change. The three permission checks are therefore repeated on each visit, not cached.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        _showComments =
            await _orgService.AllowedAccess("/org/pp/comments", Permission.Read, true);
        _writeComments =
            await _orgService.AllowedAccess("/org/pp/comments", Permission.Write, true);
        _showHistory =
            await _orgService.AllowedAccess("/org/pp/history", Permission.Read, true);
        // On the first pass GetDataAsync has already stored the current number, so nothing is
        // reloaded twice. When the user navigates from one nomination to another, for example
        // after EditNominationDialogAsync, the numbers differ and this branch reloads for the new
        // one.
        if (_loadedNominationNumber is not null && _loadedNominationNumber != NominationNumber)
        {
            _breadCrumbs = BuildBreadCrumbs();
            // The assignee and its error are reset first because SetSelectedAssignee returns early
            // for a nomination without an assignee. Without the reset, the previous nomination's
            // trader would stay on screen.
            _selectedAssignee = new UserItemDto();
            _assigneeErrorMessage = string.Empty;
            await GetDataAsync();
        }
        StateHasChanged();
    }

    /// <summary>
    /// Reads NominationNumber when called, so the final crumb is only current if this is called
    /// again after the route changes. The Home and Nominations links are resolved through
    /// GetOrgUrl.
    /// </summary>
    private List<BreadcrumbItem> BuildBreadCrumbs() => new()
    {
        new("Home", _navManager?.GetOrgUrl("/Home")),
        new("Nominations", _navManager?.GetOrgUrl("/Trader/Nominations")),
        new(NominationNumber, null, true)
    };

    /// <summary>
    /// Search callback for both autocompletes. An empty query returns every loaded trader.
    /// Otherwise it filters by a case-insensitive substring of Name: "jo" matches a trader named
    /// "John". The display text comes from GivenName and FamilyName, not Name. The filter runs
    /// synchronously and Task.FromResult only wraps it, so the cancellation token is not consulted.
    /// </summary>
    private async Task<IEnumerable<UserItemDto>> OnSearchAssignee(string value, CancellationToken token)
    {
        if (string.IsNullOrEmpty(value))
        {
            return _availableOrgTraders;
        }

        return await Task.FromResult(_availableOrgTraders.Where(x =>
            x.Name.Contains(value, StringComparison.InvariantCultureIgnoreCase)));
    }

    /// <summary>
    /// Runs as soon as the autocomplete value changes. It shows the loading overlay, sends the new
    /// assignee's UserId to the assign endpoint and renders the returned DTO through
    /// NominationDtoChanged. Only then does it record the selection and clear any assignee error.
    /// </summary>
    private async Task OnAssigneeChanged(UserItemDto newAssignee)
    {
        _loading = true;
        StateHasChanged();
        var result = await _orgService.Api.ContractNomination[NominationNumber]
            .AssignTraderAsync(new AssignTraderRequestDto
            {
                AssigneeId = newAssignee.UserId
            });
        NominationDtoChanged(result);
        Snackbar.ShowSnackBar("Assign the trader to the nomination successfully",
            Severity.Success);
        _selectedAssignee = newAssignee;
        _assigneeErrorMessage = string.Empty;
        _loading = false;
    }

    /// <summary>
    /// Only records the choice locally. It reaches the server when the UPDATE button runs
    /// OnExtendOfferInfoAsync.
    /// </summary>
    private void OnAssigneeCustomerChanged(UserItemDto newAssignee)
    {
        _selectedCustomerForOffer = newAssignee;
    }

    /// <summary>
    /// Two lookups: first the groups of type PpTrader, then the users whose ids appear in any of
    /// those groups. With no trader groups it returns early and the list stays as it was (empty on
    /// first load).
    /// </summary>
    private async Task GetAvailableTraders()
    {
        var traderGroups = (await this._orgService.Api.Group.ListAsync(
            new GroupQueryDto
            {
                GroupType = GroupTypeEnum.PpTrader,
            })).Items;

        if (traderGroups is not { Count: > 0 })
        {
            return;
        }

        // Get users from traders group
        var userIdentifiers = traderGroups
            .SelectMany(x => x.MembershipUserIds)
            .Distinct()
            .ToArray();

        var availableTradersFromGroup = await this._orgService.Api.User.ListAsync(
            new UserQueryDto
            {
                UserIdList = userIdentifiers
            });

        // Replaces the array wholesale, so searches never see a half-built list.
        this._availableOrgTraders = availableTradersFromGroup.Items.ToArray();
    }

    /// <summary>
    /// Central reload used after status changes, offer updates, dialog edits and navigation. It
    /// records the requested number before the fetch, replaces _nominationDto, and then recomputes
    /// the state not derived on the fly: edit permission, selected assignee, and the counter-offer
    /// customer and response time.
    /// </summary>
    private async Task GetDataAsync()
    {
            _loading = true;
            StateHasChanged();
            _loadedNominationNumber = NominationNumber;
            _nominationDto = await _orgService.Api.ContractNomination[NominationNumber]
                .DataAsync();

            // A null result ends the method here, before the derived fields and the loading flag
            // are touched.
            if (_nominationDto == null)
            {
                return;
            }

            // Volume and price edits are offered only in these three early statuses. After a
            // nomination reaches InReview or later, the Edit Volume/Price button is not rendered.
            _canEditVolumeOrPrice = _nominationDto.NominationStatusId is
                NominationStatusEnum.New or
                NominationStatusEnum.Requested or
                NominationStatusEnum.Acknowledged;

            await SetSelectedAssignee(_nominationDto.AssigneeId);

            // OfferItems keeps only items with OfferVolume above zero. The first item seeds both
            // fields, so when there are no offers both become null.
            _selectedCustomerForOffer = OfferItems?.FirstOrDefault()?.Assignee;
            _extendResponseDateTime = OfferItems?.FirstOrDefault()?.ExtendResponseDateTime;

            _loading = false;
            StateHasChanged();
    }

    /// <summary>
    /// A null id leaves _selectedAssignee untouched, which is why OnParametersSetAsync resets it
    /// before reloading. Otherwise it asks for exactly one user and falls back to an empty
    /// UserItemDto when nothing comes back.
    /// </summary>
    private async Task SetSelectedAssignee(int? assigneeId)
    {
        if (assigneeId == null)
        {
            return;
        }

        var usersList = await _orgService.Api.User.ListAsync(new UserQueryDto
        {
            UserIdList = [assigneeId.Value]
        });

        _selectedAssignee = usersList.Items.FirstOrDefault() ?? new UserItemDto();
    }

    /// <summary>
    /// Shared handler for the Review in progress, Accept, Reject and Acknowledged buttons. It
    /// refuses Acknowledged when no trader can be assigned; otherwise it posts the new status,
    /// confirms and reloads. A VelraniaPortalException also triggers a reload so the page matches
    /// what the server kept, then shows the server's message. Other exception types are not caught
    /// here.
    /// </summary>
    private async Task UpdateNominationStatusAsync(
        NominationStatusEnum newStatus)
    {
        // The check uses the local trader list only. The error shows under the "Assigned to" field
        // and no request is sent.
        if (newStatus == NominationStatusEnum.Acknowledged && _availableOrgTraders.Length == 0)
        {
            _assigneeErrorMessage = "No traders available. Please contact admin.";
            return;
        }

        try
        {
            _loading = true;
            StateHasChanged();
            await this._orgService.Api.ContractNomination.UpdateNominationStatusAsync(
                new UpdateNominationStatusDto
                {
                    NominationNumber = NominationNumber,
                    NewStatus = newStatus
                });

            Snackbar.ShowSnackBar("Nomination Status Updated Successfully",
                Severity.Success);
            await GetDataAsync();
            // Cleared only after a successful update, so a failed transition leaves any earlier
            // assignee error visible.
            _assigneeErrorMessage = string.Empty;
        }

        catch (VelraniaPortalException portalException)
        {
            await GetDataAsync();
            Snackbar.ShowSnackBar(portalException.Message,
                Severity.Error);
        }
        finally
        {
            // Runs whether the update succeeded or threw, so the overlay is dropped even though
            // GetDataAsync also manages the flag.
            _loading = false;
        }
    }

    /// <summary>
    /// Click handler for the UPDATE button in the Counter Offer section. It returns false when
    /// there are no offers or the edit window has closed, and true after saving. Each read of
    /// OfferItems re-filters the DTO's items into a new list; the same filter runs before the
    /// values are set and again for the update call.
    /// </summary>
    private async Task<bool> OnExtendOfferInfoAsync()
    {
        if (OfferItems == null)
        {
            return false;
        }

        // This check is repeated at click time because the two-minute window can close after the
        // UPDATE button was rendered. Returning false tells AlsalioProcessButton that nothing was
        // saved. The reload then removes the button and disables the fields.
        if (!AllowEditOffer)
        {
            // The message and the reload follow the same rule as AllowEditOffer: every offer item
            // must be unprocessed and created within the last two minutes.
            Snackbar.ShowSnackBar($"You cannot edit the Counter Offer because it has been over {2} minutes", Severity.Error);
            await GetDataAsync();
            return false;
        }
        // Every offer item gets the same customer and response time. With no customer selected,
        // AssigneeId becomes null on all of them.
        OfferItems.ForEach(it =>
        {
            it.AssigneeId = _selectedCustomerForOffer?.UserId;
            it.ExtendResponseDateTime = _extendResponseDateTime;
        });

        // The save is followed by a full reload, which re-evaluates AllowEditOffer and re-seeds
        // the customer and time fields from the saved items.
        await _orgService.Api.ContractNomination[this.NominationNumber]
            .UpdateNominationOfferAsync(this.OfferItems);
        await this.GetDataAsync();

        return true;
    }

    /// <summary>
    /// Opens the partial-acceptance dialog with the nomination number, requested volume (0 when the
    /// DTO has none), requested price and the items already partially accepted. The dialog sends
    /// its updated DTO back through the NominationDtoChanged callback, so the dialog's result is
    /// not read here.
    /// </summary>
    private async void OpenPartialAcceptDialog()
    {
        if(_nominationDto is not null)
        {
            var options = new DialogOptions
            {
                CloseOnEscapeKey = true,
                Position = DialogPosition.Center,
                NoHeader = true,
            };
            // NominationVolume is nullable; GetValueOrDefault turns a missing volume into 0 before
            // the cast to decimal.
            var parameters = new DialogParameters<PartialAcceptNomination>
            {
                { x => x.NominationNumber,  _nominationDto.NominationNumber},
                { x => x.RequestedVolume,  (decimal)_nominationDto.NominationVolume.GetValueOrDefault()},
                { x => x.RequestedPrice,  _nominationDto.NominationPrice},
                { x => x.PartiallyAcceptedItems,  PartialAcceptanceItems},
                { x => x.NominationDtoChanged,  NominationDtoChanged}
            };

            await Dialog?.ShowAsync<PartialAcceptNomination>("Partial Accept Nomination", parameters, options)!;
        }
    }

    /// <summary>
    /// Used both to create a first counter offer and to edit existing ones. With existing offers
    /// outside the two-minute window it refuses and reloads; for example, offers created three
    /// minutes ago make AllowEditOffer false. With no offers it always opens.
    /// </summary>
    private async void OpenCounterOfferDialog()
    {
        if(_nominationDto is not null)
        {
            if (this.OfferItems != null && this.OfferItems.Any() && !AllowEditOffer)
            {
                Snackbar.ShowSnackBar($"You cannot edit the Counter Offer because it has been over {2} minutes", Severity.Error);
                await GetDataAsync();
                return;
            }
            var options = new DialogOptions
            {
                CloseOnEscapeKey = true,
                Position = DialogPosition.Center,
                NoHeader = true,
            };
            // The current offer items are handed over so the dialog can start from them. Its
            // changes arrive through NominationDtoChanged.
            var parameters = new DialogParameters<CounterOfferNomination>
            {
                { x => x.NominationNumber,  _nominationDto.NominationNumber},
                { x => x.RequestedVolume,  (decimal)_nominationDto.NominationVolume.GetValueOrDefault()},
                { x => x.RequestedPrice,  _nominationDto.NominationPrice},
                { x => x.OfferItems,  OfferItems},
                { x => x.NominationDtoChanged,  NominationDtoChanged}
            };

            await Dialog?.ShowAsync<CounterOfferNomination>("Counter Offer", parameters, options)!;
        }
    }


    /// <summary>
    /// Opens the dialog that processes the counter offer, passing only the number, the offer items
    /// and the update callback. The button that calls this is rendered only when no offer item is
    /// processed yet and the status is not CounterOffered.
    /// </summary>
    private async void OpenProcessCounterOfferDialog()
    {
        if(_nominationDto is not null)
        {
            var options = new DialogOptions
            {
                CloseOnEscapeKey = true,
                Position = DialogPosition.Center,
                NoHeader = true,
            };
            var parameters = new DialogParameters<CounterOfferNomination>
            {
                { x => x.NominationNumber,  _nominationDto.NominationNumber},
                { x => x.OfferItems,  OfferItems},
                { x => x.NominationDtoChanged,  NominationDtoChanged}
            };

            await Dialog?.ShowAsync<ActionOfferNomination>("Process Counter Offer", parameters, options)!;
        }
    }

    /// <summary>
    /// Callback shared by the assignment call and the dialogs. Replacing the DTO updates every
    /// computed property on the next render. _canEditVolumeOrPrice, the selected assignee, the
    /// offer customer and the response time are set only in GetDataAsync, so they keep their
    /// earlier values after this swap.
    /// </summary>
    private void NominationDtoChanged(ContractNominationDataDto nominationDataDto)
    {
        _nominationDto = nominationDataDto;
        StateHasChanged();
    }

    /// <summary>
    /// A null input gives an empty string. A value gives four-digit year, month and day separated
    /// by slashes; in .NET custom formats "/" is the current culture's date separator.
    /// </summary>
    private string FormatDate(DateTime? dateInput)
        => dateInput?.ToString("yyyy/MM/dd") ?? string.Empty;

    /// <summary>
    /// Template for one labelled read-only field. Each field takes the whole row on extra-small
    /// screens, half on small and a third from medium up. Value is added as plain content, so
    /// strings, numbers and nulls all render.
    /// </summary>
    private RenderFragment<NominationItem> _childItem = item => builder =>
    {
        builder.OpenComponent<MudItem>(362);
        builder.AddComponentParameter(363, "xs", 12);
        builder.AddComponentParameter(364, "sm", 6);
        builder.AddComponentParameter(365, "md", 4);
        builder.AddComponentParameter(366, "Class", item.Class);
        builder.AddComponentParameter(367, "Style", item.ItemStyle);
        builder.AddAttribute(368, "ChildContent", (RenderFragment)(field =>
        {
            field.OpenComponent<MudField>(369);
            field.AddComponentParameter(370, "Label", item.Label);
            field.AddComponentParameter(371, "Disabled", item.Disable);
            field.AddComponentParameter(372, "Style", item.FieldStyle);
            field.AddComponentParameter(373, "Variant", item.Variant);
            field.AddComponentParameter(374, "Margin", item.Margin);
            field.AddAttribute(375, "ChildContent", (RenderFragment)(content => content.AddContent(376, item.Value)));
            field.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Centred "No data available" text. The grids show it when empty, and the related nominations
    /// and history views receive it as a parameter.
    /// </summary>
    private RenderFragment _noDataComponent = builder =>
    {
        builder.OpenComponent<MudText>(358);
        builder.AddComponentParameter(359, "Align", Align.Center);
        builder.AddAttribute(360, "ChildContent", (RenderFragment)(text => text.AddContent(361, "No data available")));
        builder.CloseComponent();
    };

    /// <summary>
    /// Wraps a section's fragments in an elevated paper with a bold title and a padded grid. A null
    /// Title still renders an empty title line. All fragments share one sequence number because
    /// they are added in a loop, which Blazor's diffing allows.
    /// </summary>
    private RenderFragment<NominationPaper> _nominationPaper = nomination => builder =>
    {
        builder.OpenComponent<MudPaper>(377);
        builder.AddComponentParameter(378, "Class", "pa-3 ma-3");
        builder.AddComponentParameter(379, "Elevation", 1);
        builder.AddAttribute(380, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(381);
            paper.AddComponentParameter(382, "Style", "font-weight:bold");
            paper.AddAttribute(383, "ChildContent", (RenderFragment)(title => title.AddContent(384, nomination.Title)));
            paper.CloseComponent();
            paper.OpenComponent<MudGrid>(386);
            paper.AddComponentParameter(387, "Class", "pa-5");
            paper.AddAttribute(388, "ChildContent", (RenderFragment)(grid =>
            {
                // Fragments appear in list order, so the order of the RenderFragments list decides
                // the section's layout.
                foreach (RenderFragment fragment in nomination.RenderFragments)
                {
                    grid.AddContent(389, fragment);
                }
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    };
    /// <summary>
    /// Opens the purchase order dialog seeded from the current nomination, with this nomination as
    /// the related one, and waits for its result. A cancel ends here. A returned nomination with a
    /// number sends the browser to that nomination's page, which reuses this component and changes
    /// NominationNumber.
    /// </summary>
    private async Task EditNominationDialogAsync()
    {
        if(_nominationDto is not null)
        {
              var options = new DialogOptions
              {
                  CloseOnEscapeKey = true,
                  Position = DialogPosition.Center,
                  NoHeader = true,
              };
              var parameters = new DialogParameters<BuyPurchaseOrderDialog>
              {
                  { x => x.PurchaseContractPeriodId, _nominationDto.PurchaseContractPeriodId},
                  { x => x.PurchaseContractCode, _nominationDto.AgreementNumber},
                  { x => x.ProductPeriodCode, _nominationDto.PeriodCode },
                  { x => x.OrgCode, OrgCode},
                  { x => x.RelatedNominationNumber, _nominationDto.NominationNumber},
                };

              // Unlike the other dialogs, this one's result is awaited because the new nomination
              // comes back as the dialog result, not through a callback.
              var dialog = await Dialog?.ShowAsync<BuyPurchaseOrderDialog>(
                  "Buy Purchase Order", parameters, options)!;
              DialogResult result = await dialog.Result;
              if (result.Canceled)
              {
                return;
              }

              // Data is cast directly, so anything other than a ContractNominationDataDto throws
              // InvalidCastException. A null Data yields null, which the following check rejects.
              var newNominationDto = (ContractNominationDataDto)result.Data!;
              if (newNominationDto is not null &&
                  !string.IsNullOrEmpty(newNominationDto.NominationNumber))
              {
                  var nominationUrl =
                      _orgService.Url("/Nomination/" + newNominationDto.NominationNumber);

            // forceLoad false keeps the navigation client-side, so the same component instance
            // receives the new route number. replace false adds a browser history entry, so Back
            // returns to the earlier nomination.
            _navManager?.NavigateTo(nominationUrl, false, false);

            await GetDataAsync();
            StateHasChanged();
        }
    }
        }

    /// <summary>
    /// A new time applies only when a date is already set and the time is not null. The value is
    /// cut back to midnight of its day and then the chosen span is added: a value at 10:30 with a
    /// new time of 14:15 becomes the same day at 14:15. Without a date the chosen time is not
    /// stored.
    /// </summary>
    private void OnExtendResponseTimeChanged(TimeSpan? obj)
    {
        if (this._extendResponseDateTime.HasValue && obj.HasValue)
        {
            // Building the date from year, month and day drops the old time of day, so the new
            // span is not added on top of it.
            this._extendResponseDateTime =
                new DateTime(this._extendResponseDateTime.Value.Year,
                    this._extendResponseDateTime.Value.Month,
                    this._extendResponseDateTime.Value.Day);
            this._extendResponseDateTime =
                this._extendResponseDateTime.Value.Add(obj.Value);
        }
    }

    /// <summary>
    /// Clearing the date clears the whole value, time included. Otherwise the new calendar day
    /// keeps the previous time of day. The first pick, with no earlier value, lands at midnight.
    /// </summary>
    private void OnExtendResponseDateChanged(DateTime? obj)
    {
        if (!obj.HasValue)
        {
            this._extendResponseDateTime = null;
            return;
        }

        // The time of day is read before the value is overwritten, because the next statement
        // replaces it with a midnight value.
        var time = this._extendResponseDateTime?.TimeOfDay;

        this._extendResponseDateTime = new DateTime(
            obj.Value.Date.Year, obj.Value.Date.Month, obj.Value.Date.Day);

        if (time.HasValue)
        {
            this._extendResponseDateTime =
                this._extendResponseDateTime.Value.Add(time.Value);
        }
    }

    /// <summary>
    /// Builds the page by hand: breadcrumbs, then the permission-guarded page with its title, a
    /// paper, the loading wrapper and the form. The literal integers are Blazor sequence numbers,
    /// which the diffing relies on to match frames between renders. Each must stay fixed for its
    /// source position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioContainer>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<AlsalioBreadCrumb>(2);
            container.AddComponentParameter(3, "Breadcrumbs", _breadCrumbs);
            container.CloseComponent();
            container.OpenComponent<AlsalioSecurePage>(5);
            container.AddComponentParameter(6, "Org", OrgCode);
            // AlsalioSecurePage shows the whole form only to users with read access to the trader
            // nominations resource.
            container.AddComponentParameter(7, "Resource", "/org/pp/trader_nominations");
            container.AddComponentParameter(8, "Permission", Permission.Read);
            container.AddAttribute(9, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<AlsalioPageTitle>(10);
                page.AddComponentParameter(11, "Title", "Nomination Details");
                page.CloseComponent();
                page.OpenComponent<MudPaper>(13);
                page.AddComponentParameter(14, "Class", "pa-5 mt-5 mb-5");
                page.AddAttribute(15, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<AlsalioLoading>(16);
                    // Read on every render. Callers set _loading and call StateHasChanged before
                    // awaiting the API, which is what makes the overlay appear during the call.
                    paper.AddComponentParameter(17, "IsLoading", _loading);
                    paper.AddAttribute(18, "ChildContent", (RenderFragment)(loading =>
                    {
                        loading.OpenComponent<MudForm>(19);
                        // The form body is produced by RenderNominationForm, so all data-dependent
                        // markup is rebuilt from current state on each render.
                        loading.AddAttribute(20, "ChildContent", (RenderFragment)RenderNominationForm);
                        loading.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                page.CloseComponent();
            }));
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits the sections in a fixed order. Information, request and expiry, related nominations
    /// always appear. Partial Acceptance appears only when some item has accepted volume, Counter
    /// Offer only when some item has offer volume, and Comments and History only with read
    /// permission.
    /// </summary>
    private void RenderNominationForm(RenderTreeBuilder form)
    {
        form.AddContent(21, _nominationPaper(new NominationPaper
        {
            Title = "Nomination Information",
            RenderFragments = new List<RenderFragment>
            {
                stack =>
                {
                    stack.OpenComponent<MudStack>(22);
                    stack.AddComponentParameter(23, "Style", "width:100%");
                    stack.AddComponentParameter(24, "Row", true);
                    stack.AddAttribute(25, "ChildContent", (RenderFragment)(items =>
                    {
                        // The nomination values are read through null-conditional access, so
                        // before the first load the fields render empty.
                        items.AddContent(26, _childItem(new NominationItem { Label = "Nomination Number", Value = _nominationDto?.NominationNumber, ItemStyle = "font-size:20px" }));
                        items.AddContent(28, _childItem(new NominationItem { Label = "PP Group", Value = _nominationDto?.GroupName }));
                        items.AddContent(30, _childItem(new NominationItem { Label = "PP Tranch", Value = _nominationDto?.PeriodCode }));
                    }));
                    stack.CloseComponent();
                },
                stack =>
                {
                    stack.OpenComponent<MudStack>(31);
                    stack.AddComponentParameter(32, "Style", "width:100%");
                    stack.AddComponentParameter(33, "Row", true);
                    stack.AddAttribute(34, "ChildContent", (RenderFragment)(items =>
                    {
                        items.AddContent(35, _childItem(new NominationItem { Label = "Product", Value = _nominationDto?.ProductName }));
                        items.AddContent(37, _childItem(new NominationItem { Label = "Agreement", Value = _nominationDto?.AgreementNumber }));
                        items.AddContent(39, _childItem(new NominationItem { Label = "Status", Value = _nominationDto?.NominationStatusName }));
                    }));
                    stack.CloseComponent();
                },
                stack =>
                {
                    stack.OpenComponent<MudStack>(40);
                    stack.AddComponentParameter(41, "Style", "width:100%");
                    stack.AddComponentParameter(42, "Row", true);
                    stack.AddAttribute(43, "ChildContent", (RenderFragment)RenderSubmissionDetails);
                    stack.CloseComponent();
                }
            }
        }));

        form.AddContent(70, _nominationPaper(new NominationPaper
        {
            Title = null,
            RenderFragments = new List<RenderFragment>
            {
                grid =>
                {
                    grid.OpenComponent<MudGrid>(71);
                    grid.AddAttribute(72, "ChildContent", (RenderFragment)(content =>
                    {
                        // The button exists only in New, Requested or Acknowledged status, as set
                        // by GetDataAsync. In other statuses nothing is emitted inside the grid.
                        if (_canEditVolumeOrPrice)
                        {
                            content.OpenComponent<MudItem>(73);
                            content.AddComponentParameter(74, "xs", 12);
                            content.AddAttribute(75, "ChildContent", (RenderFragment)(outer =>
                            {
                                outer.OpenComponent<MudItem>(76);
                                outer.AddComponentParameter(77, "Class", "d-flex justify-end");
                                outer.AddAttribute(78, "ChildContent", (RenderFragment)(inner =>
                                {
                                    inner.OpenComponent<MudButton>(79);
                                    inner.AddComponentParameter(80, "Variant", Variant.Filled);
                                    inner.AddComponentParameter(81, "Color", Color.Primary);
                                    // EventCallback.Factory.Create with this component as receiver
                                    // makes Blazor re-render the page after the handler's task
                                    // completes.
                                    inner.AddComponentParameter(82, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EditNominationDialogAsync));
                                    inner.AddAttribute(83, "ChildContent", (RenderFragment)(text => text.AddContent(84, "Edit Volume/Price")));
                                    inner.CloseComponent();
                                }));
                                outer.CloseComponent();
                            }));
                            content.CloseComponent();
                        }
                    }));
                    grid.CloseComponent();
                },
                stack =>
                {
                    stack.OpenComponent<MudStack>(85);
                    stack.AddComponentParameter(86, "Style", "width:100%");
                    stack.AddComponentParameter(87, "Row", true);
                    stack.AddAttribute(88, "ChildContent", (RenderFragment)RenderRequestDetails);
                    stack.CloseComponent();
                },
                grid =>
                {
                    grid.OpenComponent<MudGrid>(154);
                    grid.AddAttribute(155, "ChildContent", (RenderFragment)(content =>
                    {
                        // Voluntary volume and price only apply to EC product types.
                        // IsECProductType is false while no nomination is loaded, so the grid
                        // stays empty then.
                        if (IsECProductType)
                        {
                            content.AddContent(156, _childItem(new NominationItem { Label = "Voluntary Volume", Value = _nominationDto?.VoluntaryVolume, Disable = _shouldDisableEditableField }));
                            content.AddContent(157, _childItem(new NominationItem { Label = "Voluntary Price", Value = _nominationDto?.VoluntaryPrice, Disable = _shouldDisableEditableField }));
                        }
                    }));
                    grid.CloseComponent();
                },
                stack =>
                {
                    stack.OpenComponent<MudStack>(158);
                    stack.AddComponentParameter(159, "Row", true);
                    stack.AddAttribute(160, "ChildContent", (RenderFragment)RenderExpiryDetails);
                    stack.CloseComponent();
                }
            }
        }));

        // PartialAcceptanceItems runs a new filter on each read. The section appears once at least
        // one offer item has AcceptedVolume above zero.
        if (PartialAcceptanceItems?.Count > 0)
        {
            form.AddContent(183, _nominationPaper(new NominationPaper
            {
                Title = "Partial Acceptance",
                RenderFragments = new List<RenderFragment>
                {
                    grid =>
                    {
                        grid.OpenComponent<MudGrid>(184);
                        grid.AddAttribute(185, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudItem>(186);
                            content.AddComponentParameter(187, "xs", 12);
                            content.AddAttribute(188, "ChildContent", (RenderFragment)(outer =>
                            {
                                outer.OpenComponent<MudItem>(189);
                                outer.AddComponentParameter(190, "Class", "d-flex justify-end");
                                outer.AddAttribute(191, "ChildContent", (RenderFragment)(inner =>
                                {
                                    inner.OpenComponent<MudButton>(192);
                                    // Both properties in the pattern must match, so the Edit Items
                                    // button is disabled only for a nomination that is
                                    // PartiallyAccepted and fully Locked at the same time.
                                    inner.AddComponentParameter(193, "Disabled",
                                        PartialAcceptanceItems?.Count == 0 || _nominationDto is
                                        {
                                            NominationStatusId: NominationStatusEnum.PartiallyAccepted,
                                            NominationLockedStatusId: NominationLockedStatusEnum.Locked
                                        });
                                    inner.AddComponentParameter(194, "Variant", Variant.Filled);
                                    inner.AddComponentParameter(195, "Color", Color.Primary);
                                    inner.AddComponentParameter(196, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPartialAcceptDialog));
                                    inner.AddAttribute(197, "ChildContent", (RenderFragment)(text => text.AddContent(198, "Edit Items")));
                                    inner.CloseComponent();
                                }));
                                outer.CloseComponent();
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    },
                    grid =>
                    {
                        grid.OpenComponent<MudGrid>(199);
                        grid.AddComponentParameter(200, "Class", "pa-5");
                        grid.AddAttribute(201, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudStack>(202);
                            content.AddComponentParameter(203, "Style", "width:100%");
                            content.AddAttribute(204, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<AlsalioDataGrid<NominationOfferItemDto>>(205);
                                stack.AddComponentParameter(206, "RowsPerPage", 5);
                                stack.AddComponentParameter(207, "Selection", false);
                                // Gets a freshly filtered list each render, so grid contents
                                // follow the latest DTO.
                                stack.AddComponentParameter(208, "Items", PartialAcceptanceItems);
                                stack.AddAttribute(209, "AlsalioDataGridColumnTemplate", (RenderFragment)(columns =>
                                {
                                    // Column expressions give PropertyColumn both the value and
                                    // the column type. The price is formatted with up to two
                                    // decimals and no trailing zeros: 12.30 shows "12.3" and 12.00
                                    // shows "12".
                                    Expression<Func<NominationOfferItemDto, int>> acceptedVolume = x => x.AcceptedVolume;
                                    Expression<Func<NominationOfferItemDto, string>> acceptedPrice = x => x.AcceptedPrice.ToString("0.##");

                                    columns.OpenComponent<PropertyColumn<NominationOfferItemDto, int>>(210);
                                    columns.AddComponentParameter(211, "Property", acceptedVolume);
                                    columns.AddComponentParameter(212, "Title", "Accepted Volume");
                                    columns.CloseComponent();
                                    columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(214);
                                    columns.AddComponentParameter(215, "Property", acceptedPrice);
                                    columns.AddComponentParameter(216, "Title", "Accepted Price");
                                    columns.CloseComponent();
                                }));
                                // Stores the rendered grid instance in the field after it is
                                // created, replacing the placeholder set at construction.
                                stack.AddComponentReferenceCapture(217, value => _partialAcceptanceGrid = (AlsalioDataGrid<NominationOfferItemDto>)value);
                                stack.CloseComponent();
                                if (PartialAcceptanceItems?.Count == 0)
                                {
                                    stack.AddContent(218, _noDataComponent);
                                }
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }
            }));
        }

        // The counter-offer section appears only when at least one item has OfferVolume above
        // zero.
        if (OfferItems?.Count > 0)
        {
            form.AddContent(220, _nominationPaper(new NominationPaper
            {
                Title = "Counter Offer",
                RenderFragments = new List<RenderFragment>
                {
                    grid =>
                    {
                        grid.OpenComponent<MudGrid>(221);
                        grid.AddAttribute(222, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudStack>(223);
                            content.AddComponentParameter(224, "Row", true);
                            content.AddAttribute(225, "ChildContent", (RenderFragment)RenderOfferExtension);
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    },
                    grid =>
                    {
                        grid.OpenComponent<MudGrid>(285);
                        grid.AddComponentParameter(286, "Class", "justify-end");
                        grid.AddAttribute(287, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudItem>(288);
                            content.AddComponentParameter(289, "Class", "d-flex justify-end mt-2");
                            content.AddAttribute(290, "ChildContent", (RenderFragment)(buttons =>
                            {
                                // Edit Items appears only while every offer is unprocessed and
                                // younger than two minutes. After that, OpenCounterOfferDialog
                                // would refuse anyway.
                                if (AllowEditOffer)
                                {
                                    buttons.OpenComponent<MudButton>(291);
                                    buttons.AddComponentParameter(292, "Variant", Variant.Filled);
                                    buttons.AddComponentParameter(293, "Color", Color.Primary);
                                    buttons.AddComponentParameter(294, "Class", "mt-2");
                                    buttons.AddComponentParameter(295, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCounterOfferDialog));
                                    buttons.AddAttribute(296, "ChildContent", (RenderFragment)(text => text.AddContent(297, "Edit Items")));
                                    buttons.CloseComponent();
                                }

                                // Processing is offered while no offer item has been accepted or
                                // rejected (Accepted is null on all) and the nomination is not
                                // already in CounterOffered status.
                                if (AllowAcceptOffer && !ShouldHideProcessCounterOfferButton)
                                {
                                    buttons.OpenComponent<MudButton>(298);
                                    buttons.AddComponentParameter(299, "Variant", Variant.Filled);
                                    buttons.AddComponentParameter(300, "Color", Color.Primary);
                                    buttons.AddComponentParameter(301, "Class", "mt-2 ml-1");
                                    buttons.AddComponentParameter(302, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenProcessCounterOfferDialog));
                                    buttons.AddAttribute(303, "ChildContent", (RenderFragment)(text => text.AddContent(304, "Process Counter Offer")));
                                    buttons.CloseComponent();
                                }
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    },
                    grid =>
                    {
                        grid.OpenComponent<MudGrid>(305);
                        grid.AddComponentParameter(306, "Class", "pa-5");
                        grid.AddAttribute(307, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenComponent<MudStack>(308);
                            content.AddComponentParameter(309, "Style", "width:100%");
                            content.AddAttribute(310, "ChildContent", (RenderFragment)(stack =>
                            {
                                stack.OpenComponent<AlsalioDataGrid<NominationOfferItemDto>>(311);
                                stack.AddComponentParameter(312, "RowsPerPage", 5);
                                stack.AddComponentParameter(313, "Selection", false);
                                stack.AddComponentParameter(314, "Items", OfferItems);
                                // The columns come from a static method, since they depend only on
                                // each row and not on page state.
                                stack.AddAttribute(315, "AlsalioDataGridColumnTemplate", (RenderFragment)RenderOfferColumns);
                                stack.AddComponentReferenceCapture(339, value => _nominationOfferGrid = (AlsalioDataGrid<NominationOfferItemDto>)value);
                                stack.CloseComponent();
                                if (OfferItems?.Count == 0)
                                {
                                    stack.AddContent(340, _noDataComponent);
                                }
                            }));
                            content.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }
                }
            }));
        }

        // Comments appear only when OrgService granted read access on the comments resource during
        // the last parameter set.
        if (_showComments)
        {
            form.AddContent(342, _nominationPaper(new NominationPaper
            {
                Title = "Comments",
                RenderFragments = new List<RenderFragment>
                {
                    comments =>
                    {
                        comments.OpenComponent<AlsalioUserComments>(343);
                        comments.AddComponentParameter(344, "Resource", "/org/pp/comments");
                        // Comments are tied to the route's NominationNumber, not the loaded DTO's
                        // number, so they are scoped by URL.
                        comments.AddComponentParameter(345, "EntityReference", NominationNumber);
                        comments.AddComponentParameter(346, "EntityType", "Nomination");
                        comments.CloseComponent();
                    }
                }
            }));
        }

        // Rendered for every nomination. ChildNominations is null until the first load, and the
        // view receives the no-data fragment for that case.
        form.AddContent(348, _nominationPaper(new NominationPaper
        {
            Title = "Related Nominations",
            RenderFragments = new List<RenderFragment>
            {
                related =>
                {
                    related.OpenComponent<ChildNominationsView>(349);
                    related.AddComponentParameter(350, "NodataComponent", _noDataComponent);
                    related.AddComponentParameter(351, "ChildNominations", _nominationDto?.ChildNominations);
                    related.CloseComponent();
                }
            }
        }));

        // History appears only with read permission on the history resource, re-checked on each
        // parameter set.
        if (_showHistory)
        {
            form.AddContent(353, _nominationPaper(new NominationPaper
            {
                Title = "History",
                RenderFragments = new List<RenderFragment>
                {
                    history =>
                    {
                        history.OpenComponent<HistoriesView>(354);
                        history.AddComponentParameter(355, "NodataComponent", _noDataComponent);
                        history.AddComponentParameter(356, "Histories", _nominationDto?.Histories);
                        history.CloseComponent();
                    }
                }
            }));
        }
    }

    /// <summary>
    /// Shows submission time and submitter, then the assignee picker. The submitted time is
    /// converted from UTC with ConvertUtcToAest before formatting. Choosing a trader calls the
    /// assign endpoint at once through OnAssigneeChanged. Below the picker, an alert shows any
    /// assignee error.
    /// </summary>
    private void RenderSubmissionDetails(RenderTreeBuilder builder)
    {
        builder.AddContent(44, _childItem(new NominationItem
        {
            Label = "Submitted Time",
            Value = FormatDate(_nominationDto?.SubmittedTimeUtc.ConvertUtcToAest())
        }));
        builder.AddContent(46, _childItem(new NominationItem { Label = "Submitted By", Value = _nominationDto?.SubmittedBy }));
        builder.OpenComponent<MudItem>(48);
        builder.AddComponentParameter(49, "xs", 12);
        builder.AddComponentParameter(50, "sm", 6);
        builder.AddComponentParameter(51, "md", 4);
        builder.AddComponentParameter(52, "Class", "mt-2");
        builder.AddAttribute(53, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudAutocomplete<UserItemDto>>(54);
            item.AddComponentParameter(55, "Label", "Assigned to");
            item.AddComponentParameter(56, "Variant", Variant.Outlined);
            item.AddComponentParameter(57, "Margin", Margin.Dense);
            // The list searched is the loaded trader list; when it is empty the picker has nothing
            // to offer.
            item.AddComponentParameter(58, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<UserItemDto>>>(OnSearchAssignee));
            // Display text joins given and family names with a space, while OnSearchAssignee
            // matches on Name.
            item.AddComponentParameter(59, "ToStringFunc", new Func<UserItemDto, string>(e => e.GivenName + " " + e.FamilyName));
            item.AddComponentParameter(60, "Value", _selectedAssignee);
            item.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<UserItemDto>(this, OnAssigneeChanged));
            item.AddComponentParameter(62, "Disabled", _shouldDisableAssignedToField);
            // Strict false lets the autocomplete keep showing the selected value even when it is
            // not among the current search results.
            item.AddComponentParameter(63, "Strict", false);
            item.CloseComponent();
            if (!string.IsNullOrEmpty(_assigneeErrorMessage))
            {
                item.OpenComponent<AlsalioAlert>(64);
                item.AddComponentParameter(65, "Severity", Severity.Error);
                item.AddAttribute(66, "ChildContent", (RenderFragment)(alert => alert.AddContent(67, _assigneeErrorMessage)));
                item.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the request date, volume and price, plus the volume percentage for EC products, then a
    /// full-width item holding the status buttons. These fields are disabled during review or under
    /// a lock.
    /// </summary>
    private void RenderRequestDetails(RenderTreeBuilder builder)
    {
        builder.AddContent(89, _childItem(new NominationItem
        {
            Label = "Requested",
            Value = FormatDate(_nominationDto?.NominationDateUtc.ConvertUtcToAest()),
            Class = "mt-2 ft-12"
        }));
        builder.AddContent(91, _childItem(new NominationItem { Label = "Requested Volume(MW)", Value = _nominationDto?.NominationVolume, Disable = _shouldDisableEditableField }));
        builder.AddContent(93, _childItem(new NominationItem
        {
            Label = "Requested Price",
            Value = _nominationDto?.NominationPrice.ToString("0.##"),
            Disable = _shouldDisableEditableField
        }));
        if (IsECProductType)
        {
            builder.AddContent(94, _childItem(new NominationItem { Label = "Volume Percentage", Value = _nominationDto?.VolumePercentage, Disable = _shouldDisableEditableField }));
        }

        builder.OpenComponent<MudItem>(95);
        builder.AddComponentParameter(96, "Class", "align-content-center");
        builder.AddComponentParameter(97, "Style", "width:100%");
        builder.AddAttribute(98, "ChildContent", (RenderFragment)RenderStatusButtons);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows only the moves valid for the current status. Requested offers Acknowledged;
    /// Acknowledged offers Review in progress; InReview offers Accept, Reject, Partial and Counter;
    /// Rejected offers Accept; Accepted offers Reject; an unlocked PartiallyAccepted offers
    /// Partial. Cancel appears in every case. A full lock disables them all. For example, an
    /// InReview nomination shows Accept, Reject, Partial, Counter and Cancel.
    /// </summary>
    private void RenderStatusButtons(RenderTreeBuilder builder)
    {
        if (_nominationDto?.NominationStatusId == NominationStatusEnum.Acknowledged)
        {
            builder.OpenComponent<MudButton>(99);
            builder.AddComponentParameter(100, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(101, "Variant", Variant.Filled);
            builder.AddComponentParameter(102, "Color", Color.Info);
            builder.AddComponentParameter(103, "Class", "mt-2 mr-1");
            // The lambda fixes the target status for this button. UpdateNominationStatusAsync then
            // posts it and reloads.
            builder.AddComponentParameter(104, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateNominationStatusAsync(NominationStatusEnum.InReview)));
            builder.AddAttribute(105, "ChildContent", (RenderFragment)(text => text.AddContent(106, "Review in progress")));
            builder.CloseComponent();
        }

        if (_nominationDto is { NominationStatusId: NominationStatusEnum.InReview or NominationStatusEnum.Rejected })
        {
            builder.OpenComponent<MudButton>(107);
            builder.AddComponentParameter(108, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(109, "Variant", Variant.Filled);
            builder.AddComponentParameter(110, "Color", Color.Success);
            builder.AddComponentParameter(111, "Class", "mt-2 mr-1");
            builder.AddComponentParameter(112, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateNominationStatusAsync(NominationStatusEnum.Accepted)));
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(text => text.AddContent(114, "Accept")));
            builder.CloseComponent();
        }

        if (_nominationDto is { NominationStatusId: NominationStatusEnum.InReview or NominationStatusEnum.Accepted })
        {
            builder.OpenComponent<MudButton>(115);
            builder.AddComponentParameter(116, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(117, "Variant", Variant.Filled);
            builder.AddComponentParameter(118, "Color", Color.Error);
            builder.AddComponentParameter(119, "Class", "mt-2 mr-1");
            builder.AddComponentParameter(120, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateNominationStatusAsync(NominationStatusEnum.Rejected)));
            builder.AddAttribute(121, "ChildContent", (RenderFragment)(text => text.AddContent(122, "Reject")));
            builder.CloseComponent();
        }

        if (_nominationDto?.NominationStatusId == NominationStatusEnum.Requested)
        {
            builder.OpenComponent<MudButton>(123);
            builder.AddComponentParameter(124, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(125, "Variant", Variant.Filled);
            builder.AddComponentParameter(126, "Color", Color.Info);
            builder.AddComponentParameter(127, "Class", "mt-2 mr-1");
            // This transition goes through the trader check in UpdateNominationStatusAsync and
            // shows an error instead of posting when no trader exists.
            builder.AddComponentParameter(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateNominationStatusAsync(NominationStatusEnum.Acknowledged)));
            builder.AddAttribute(129, "ChildContent", (RenderFragment)(text => text.AddContent(130, "Acknowledged")));
            builder.CloseComponent();
        }

        // Partial stays available after a first partial acceptance, so more items can be accepted,
        // unless the nomination is fully locked.
        if (_nominationDto?.NominationStatusId == NominationStatusEnum.InReview ||
            (_nominationDto?.NominationStatusId == NominationStatusEnum.PartiallyAccepted &&
             _nominationDto?.NominationLockedStatusId != NominationLockedStatusEnum.Locked))
        {
            builder.OpenComponent<MudButton>(131);
            builder.AddComponentParameter(132, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(133, "Variant", Variant.Filled);
            builder.AddComponentParameter(134, "Color", Color.Info);
            builder.AddComponentParameter(135, "Class", "mt-2 mr-1");
            builder.AddComponentParameter(136, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPartialAcceptDialog));
            builder.AddAttribute(137, "ChildContent", (RenderFragment)(text => text.AddContent(138, "Partial")));
            builder.CloseComponent();
        }

        if (_nominationDto?.NominationStatusId == NominationStatusEnum.InReview)
        {
            builder.OpenComponent<MudButton>(139);
            builder.AddComponentParameter(140, "Disabled", _shouldDisableUpdateStatusButton);
            builder.AddComponentParameter(141, "Variant", Variant.Filled);
            builder.AddComponentParameter(142, "Color", Color.Warning);
            builder.AddComponentParameter(143, "Class", "mt-2 mr-1");
            builder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCounterOfferDialog));
            builder.AddAttribute(145, "ChildContent", (RenderFragment)(text => text.AddContent(146, "Counter")));
            builder.CloseComponent();
        }

        // Rendered for every status, outside the status conditions above, and disabled only under
        // a full lock.
        builder.OpenComponent<MudButton>(147);
        builder.AddComponentParameter(148, "Disabled", _shouldDisableUpdateStatusButton);
        builder.AddComponentParameter(149, "Variant", Variant.Filled);
        builder.AddComponentParameter(150, "Color", Color.Error);
        builder.AddComponentParameter(151, "Class", "mt-2");
        builder.AddAttribute(152, "ChildContent", (RenderFragment)(text => text.AddContent(153, "Cancel")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the expiry date converted from UTC with ConvertUtcToAest. Next to it sit Customer
    /// Accept and Customer Reject buttons that are rendered disabled in every state.
    /// </summary>
    private void RenderExpiryDetails(RenderTreeBuilder builder)
    {
        builder.AddContent(161, _childItem(new NominationItem
        {
            Label = "Expiry date",
            Value = FormatDate(_nominationDto?.ExpiryDateTimeUtc.ConvertUtcToAest()),
            FieldStyle = "width:200px"
        }));
        builder.OpenComponent<MudItem>(163);
        builder.AddComponentParameter(164, "Class", "align-content-center");
        builder.AddComponentParameter(165, "Style", "width:100%");
        builder.AddAttribute(166, "ChildContent", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<MudButton>(167);
            buttons.AddComponentParameter(168, "Variant", Variant.Filled);
            buttons.AddComponentParameter(169, "Color", Color.Success);
            buttons.AddComponentParameter(170, "Class", "mt-2");
            buttons.AddComponentParameter(171, "Disabled", true);
            buttons.AddAttribute(172, "ChildContent", (RenderFragment)(text => text.AddContent(173, "Customer Accept")));
            buttons.CloseComponent();
            buttons.OpenComponent<MudButton>(175);
            buttons.AddComponentParameter(176, "Variant", Variant.Filled);
            buttons.AddComponentParameter(177, "Color", Color.Error);
            buttons.AddComponentParameter(178, "Class", "mt-2");
            buttons.AddComponentParameter(179, "Disabled", true);
            buttons.AddAttribute(180, "ChildContent", (RenderFragment)(text => text.AddContent(181, "Customer Reject")));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Inputs for the counter offer's customer and extended response date and time. All three are
    /// disabled once AllowEditOffer is false. The UPDATE button that saves them is rendered only
    /// while editing is allowed.
    /// </summary>
    private void RenderOfferExtension(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(226);
        builder.AddComponentParameter(227, "xs", 12);
        builder.AddComponentParameter(228, "sm", 6);
        builder.AddComponentParameter(229, "md", 6);
        builder.AddComponentParameter(230, "Class", "mt-2");
        builder.AddAttribute(231, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudAutocomplete<UserItemDto>>(232);
            item.AddComponentParameter(233, "Label", "Assigned to customer");
            item.AddComponentParameter(234, "Variant", Variant.Outlined);
            item.AddComponentParameter(235, "Margin", Margin.Dense);
            // The customer picker searches the same trader list as the "Assigned to" field.
            item.AddComponentParameter(236, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<UserItemDto>>>(OnSearchAssignee));
            item.AddComponentParameter(237, "ToStringFunc", new Func<UserItemDto, string>(e => e.GivenName + " " + e.FamilyName));
            item.AddComponentParameter(238, "Value", _selectedCustomerForOffer);
            item.AddComponentParameter(239, "ValueChanged", EventCallback.Factory.Create<UserItemDto>(this, OnAssigneeCustomerChanged));
            item.AddComponentParameter(240, "Disabled", !AllowEditOffer);
            item.AddComponentParameter(241, "Strict", false);
            item.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(243);
        builder.AddComponentParameter(244, "xs", 12);
        builder.AddComponentParameter(245, "sm", 6);
        builder.AddComponentParameter(246, "md", 6);
        builder.AddComponentParameter(247, "Class", "mt-2");
        builder.AddAttribute(248, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudDatePicker>(249);
            item.AddComponentParameter(250, "Label", "Extend Response Date");
            item.AddComponentParameter(251, "Variant", Variant.Outlined);
            item.AddComponentParameter(252, "Margin", Margin.Dense);
            item.AddComponentParameter(253, "Class", "mb-0");
            item.AddComponentParameter(254, "Disabled", !AllowEditOffer);
            // The date picker and time picker show two parts of the same field. Their change
            // handlers rebuild it so that each picker only changes its own part.
            item.AddComponentParameter(255, "Date", _extendResponseDateTime);
            item.AddComponentParameter(256, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, OnExtendResponseDateChanged));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudItem>(258);
        builder.AddComponentParameter(259, "xs", 12);
        builder.AddComponentParameter(260, "sm", 6);
        builder.AddComponentParameter(261, "md", 6);
        builder.AddComponentParameter(262, "Class", "mt-2");
        builder.AddAttribute(263, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTimePicker>(264);
            item.AddComponentParameter(265, "Label", "Extend Response Time");
            item.AddComponentParameter(266, "Variant", Variant.Outlined);
            item.AddComponentParameter(267, "Margin", Margin.Dense);
            item.AddComponentParameter(268, "Class", "mb-0");
            // AmPm switches the picker to a 12-hour clock. The stored value is still a time of
            // day.
            item.AddComponentParameter(269, "AmPm", true);
            item.AddComponentParameter(270, "Disabled", !AllowEditOffer);
            item.AddComponentParameter(271, "Time", _extendResponseDateTime?.TimeOfDay);
            item.AddComponentParameter(272, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, OnExtendResponseTimeChanged));
            item.CloseComponent();
        }));
        builder.CloseComponent();

        if (AllowEditOffer)
        {
            builder.OpenComponent<MudItem>(273);
            builder.AddComponentParameter(274, "xs", 12);
            builder.AddComponentParameter(275, "sm", 6);
            builder.AddComponentParameter(276, "md", 4);
            builder.AddComponentParameter(277, "Class", "mt-4");
            builder.AddAttribute(278, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<AlsalioProcessButton>(279);
                item.AddComponentParameter(280, "ExceptionDetail", false);
                item.AddComponentParameter(281, "Text", "UPDATE");
                item.AddComponentParameter(282, "Color", Color.Primary);
                // AlsalioProcessButton awaits this delegate. A false result, for example when the
                // two-minute window has closed, marks the save as not done. A true result shows
                // the "Saved successfully" text.
                item.AddComponentParameter(283, "OnClick", new Func<Task<bool>>(OnExtendOfferInfoAsync));
                item.AddComponentParameter(284, "Success", "Saved successfully");
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Defines the counter-offer grid's columns from each row only, so it can be static. Nullable
    /// values get defaults for display: a missing volume shows 0, a missing price shows "0", and a
    /// missing processor name shows an empty cell.
    /// </summary>
    private static void RenderOfferColumns(RenderTreeBuilder columns)
    {
        Expression<Func<NominationOfferItemDto, int>> offerVolume = x => x.OfferVolume ?? 0;
        // A missing price becomes 0 before formatting with up to two decimals, so 7.50 shows "7.5"
        // and null shows "0".
        Expression<Func<NominationOfferItemDto, string>> offerPrice = x => (x.OfferPrice ?? 0m).ToString("0.##");
        Expression<Func<NominationOfferItemDto, string>> createdName = x => x.CreatedName;
        Expression<Func<NominationOfferItemDto, string>> status = x => x.Status;
        Expression<Func<NominationOfferItemDto, string>> acceptedName = x => x.AcceptedName ?? string.Empty;
        Expression<Func<NominationOfferItemDto, string>> acceptedAt = x => x.AcceptedAt;

        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, int>>(316);
        columns.AddComponentParameter(317, "Property", offerVolume);
        columns.AddComponentParameter(318, "Title", "Counter Offer Volume");
        columns.CloseComponent();
        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(320);
        columns.AddComponentParameter(321, "Property", offerPrice);
        columns.AddComponentParameter(322, "Title", "Counter Offer Price");
        columns.CloseComponent();
        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(324);
        columns.AddComponentParameter(325, "Property", createdName);
        columns.AddComponentParameter(326, "Title", "Created Name");
        columns.CloseComponent();
        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(328);
        columns.AddComponentParameter(329, "Property", status);
        columns.AddComponentParameter(330, "Title", "Status");
        columns.CloseComponent();
        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(332);
        columns.AddComponentParameter(333, "Property", acceptedName);
        columns.AddComponentParameter(334, "Title", "Processed Name");
        columns.CloseComponent();
        columns.OpenComponent<PropertyColumn<NominationOfferItemDto, string>>(336);
        columns.AddComponentParameter(337, "Property", acceptedAt);
        columns.AddComponentParameter(338, "Title", "Processed At");
        columns.CloseComponent();
    }
}
