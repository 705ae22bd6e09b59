/*
 * Collects the details of a new alert in a MudBlazor dialog and creates it through the
 * organisation service API. On initialisation it awaits the cascading OrgService, applies default
 * alert type, delivery method and condition when no AlertId is set, and loads the purchase groups.
 * Choosing a purchase group resets the tranche, product period and user-group selections. A
 * tranche search then fetches the related alert data for that group, which fills both the tranche
 * list and the user groups that the multi-select offers. Creation checks the MudForm and the
 * user-group rule, posts the DTO, raises OnAlertCreated and closes the dialog.
 */
using FluentValidation;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew;

[Authorize]
public partial class CommonAlertAddDialog
{
    #region Parameters

    [Inject]
    protected IDialogService Dialog { get; set; } = default!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [CascadingParameter]
    private MudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// When this is absent, or resolves to null, initialisation returns before it sets the defaults
    /// or loads purchase groups.
    /// </summary>
    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }

    [Parameter]
    public EventCallback<AlertDataDto> OnAlertCreated { get; set; }

    #endregion

    #region Properties

    private List<PurchaseGroupItemDto> _purchaseGroupItems = new();
    private List<PpTranch> _ppTranches = new();
    private List<UserGroup> _userGroups = new();

    private AlertCreateDto _alertCreateDto = new AlertCreateDto();

    /// <summary>
    /// While this is null, OnSearchPpTranch returns the cached tranches without calling the API.
    /// </summary>
    private PurchaseGroupItemDto? _purchaseGroupItem { get; set; }
    private PpTranch? _ppTranch { get; set; }

    private MudForm _form = new MudForm();

    private OrgService? _orgService;

    /// <summary>
    /// Checks _alertModel, the multi-select's selection, separately from the MudForm fields.
    /// </summary>
    private UserGroupValidator _validator = new UserGroupValidator();
    private SelectedAlertModel _alertModel = new SelectedAlertModel();
    private AlsalioMultiSelectMat<UserGroup>? _userGroupMultiSelect;

    /// <summary>
    /// Each loading flag is set with StateHasChanged before and after its await, so the
    /// autocomplete can render its loading state while the call is in flight.
    /// </summary>
    private bool _isLoadingPpTranch;
    private bool _isLoadingPpGroup;

    #endregion

    #region Lifecycle Methods

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        if (OrgServiceProvider == null) return;

        _orgService = await OrgServiceProvider;
        if (_orgService == null) return;

        // Defaults apply only when no AlertId is present, so a DTO that already has an id keeps
        // its own type, delivery and condition.
        if (!_alertCreateDto.AlertId.HasValue)
        {
            _alertCreateDto.AlertTypeId = AlertTypeEnum.Volume;
            _alertCreateDto.DeliveryMethodTypeId = DeliveryMethodTypeEnum.Email;
            _alertCreateDto.AlertConditionTypeId = AlertConditionTypeEnum.On;
        }

        _alertModel = new SelectedAlertModel();
        await GetDataAsync();
    }

    #endregion

    #region Methods
    private async Task GetDataAsync()
    {
        var purchaseGroupItemsResponse = await _orgService.Api.PurchaseGroup.ListAsync();
        _purchaseGroupItems = purchaseGroupItemsResponse.Items;
    }
    /// <summary>
    /// Reloads the full list on every search. A non-blank value keeps only exact name matches, so
    /// typing "Gro" returns nothing unless a group is named exactly "Gro".
    /// </summary>
    private async Task<IEnumerable<PurchaseGroupItemDto>> OnSearchPpGroup(string value, CancellationToken cancellationToken)
    {
        _isLoadingPpGroup = true;
        StateHasChanged();
        var purchaseGroupItemsResponse = await _orgService.Api.PurchaseGroup.ListAsync();
        _purchaseGroupItems = purchaseGroupItemsResponse.Items;
        _isLoadingPpGroup = false;
        StateHasChanged();

        return string.IsNullOrWhiteSpace(value)
            ? _purchaseGroupItems
            : _purchaseGroupItems.Where(x => x.PurchaseGroupName == value);
    }

    /// <summary>
    /// The tranche, product period and user groups all come from the previous group, so each is
    /// cleared; a stale user-group selection would otherwise be posted with the new
    /// PurchaseGroupId.
    /// </summary>
    private async Task OnPpGroupChanged(PurchaseGroupItemDto newPurchaseGroupItem)
    {
        _purchaseGroupItem = newPurchaseGroupItem;
        _ppTranch = null;
        _alertCreateDto.ProductPeriodId = default;
        _userGroups.Clear();
        _alertModel.UserGroups.Clear();
        _alertCreateDto.PurchaseGroupId = newPurchaseGroupItem.PurchaseGroupId;
        await Task.CompletedTask;
    }

    private async Task<IEnumerable<PpTranch>> OnSearchPpTranch(string value, CancellationToken cancellationToken)
    {
        if (_purchaseGroupItem is null)
        {
            return _ppTranches;
        }

        _isLoadingPpTranch = true;
        StateHasChanged();
        var relatedAlert = await _orgService.Api.Alert.GetRelatedAlertAsync(_purchaseGroupItem.PurchaseGroupId);
        _ppTranches = relatedAlert.PpTranches;
        // User groups arrive in the same response as the tranches, so the multi-select has options
        // only after a tranche search has run for the current group.
        _userGroups = relatedAlert.UserGroups;
        _isLoadingPpTranch = false;
        StateHasChanged();
        return string.IsNullOrWhiteSpace(value)
            ? _ppTranches
            : _ppTranches.Where(x => x.ProductCode == value);
    }

    private async Task OnPpTranchChanged(PpTranch relatedPpTranch)
    {
        _ppTranch = relatedPpTranch;

        _alertCreateDto.ProductPeriodId = relatedPpTranch.ProductPeriodId;
        await Task.CompletedTask;
    }

    /// <summary>
    /// For Volume, 12.5 % 1 is 0.5, which gives "(e.g., 12.00)"; 12 passes on to the positivity
    /// check, where 0 and negatives fail. Other alert types accept decimals.
    /// </summary>
    private string? ValidateAlertValue(decimal value)
    {
        if (_alertCreateDto.AlertTypeId == AlertTypeEnum.Volume && value % 1 != 0)
        {
            return $"Volume must be a whole number (e.g., {(int)value}.00). It cannot have decimal places.";
        }

        return value > 0 ? null : "Value should be greater than 0!";
    }

    /// <summary>
    /// Matching is a case-insensitive substring test on the login name, so "ann" matches "Joanna".
    /// At most pageSize items are returned, each keyed by its login id as a string.
    /// </summary>
    private Task<List<AlsalioMultiSelectItem<UserGroup>>> OnFetchUserGroupData(string searchString, int pageSize)
    {
        var filteredUsers = _userGroups
            .Where(n => string.IsNullOrWhiteSpace(searchString) || n.UserLoginName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            .Take(pageSize)
            .Select(x => new AlsalioMultiSelectItem<UserGroup>
            {
                Key = x.UserLoginId.ToString(),
                Item = x,
                Name = x.UserLoginName
            })
            .ToList();

        return Task.FromResult(filteredUsers);
    }

    private async Task CreateNewAlertAsync()
    {
        // All three validations run before the check, so the form, the validator and the
        // multi-select show their errors together.
        await _form.Validate();

        var result = await _validator.ValidateAsync(_alertModel);

        _userGroupMultiSelect?.TriggerValidate();

        if (!_form.IsValid || !result.IsValid) return;

        _alertCreateDto.UserGroups = _alertModel.UserGroups;

        var alertData = await _orgService.Api.Alert.CreateAsync(_alertCreateDto);

        Snackbar.ShowSnackBar("A new alert was created successfully", MudBlazor.Severity.Success, "mud-snackbar-location-top-center");

        // The parent receives the created alert before the dialog closes.
        await OnAlertCreated.InvokeAsync(alertData);

        Cancel();
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }


    public class UserGroupValidator : AbstractValidator<SelectedAlertModel>
    {
        public UserGroupValidator()
        {
            RuleFor(x => x.UserGroups)
                .NotEmpty()
                .WithMessage("User Group is required!");
        }

        /// <summary>
        /// Validates only the named property and returns its error messages, or an empty array when
        /// it is valid, in the shape a per-field validation callback takes.
        /// </summary>
        public Func<SelectedAlertModel, string, Task<IEnumerable<string>>> ValidateValue =>
            async (model, propertyName) =>
            {
                Console.WriteLine($"ValidateValue: {propertyName} value:{model}");
                var result = await ValidateAsync(ValidationContext<SelectedAlertModel>.CreateWithOptions(
                    model,
                    x => x.IncludeProperties(propertyName)
                ));

                return result.IsValid
                    ? Array.Empty<string>()
                    : result.Errors.Select(e => e.ErrorMessage);
            };
    }

    /// <summary>
    /// Holds the multi-select's selection. It is copied into the DTO only after validation passes.
    /// </summary>
    public class SelectedAlertModel
    {
        public List<UserGroup> UserGroups { get; set; } = new();
    }
    #endregion
}
