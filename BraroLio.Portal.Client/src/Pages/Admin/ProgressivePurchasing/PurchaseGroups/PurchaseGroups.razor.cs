/*
 * Code-behind for a Blazor admin page that lists an organisation's purchase groups and lets the
 * user search them, view one in a detail panel, create or edit it, and upload its icon.
 * OnInitializedAsync awaits the cascading org service, loads the list and the customer choices,
 * and reads the create and edit permissions. If the route has no id, it navigates to the selected
 * group's URL. Detail data is loaded in OnParametersSetAsync when the route id changes, so
 * selecting or saving a group only navigates. The form edits _current, and _isAdding and
 * _isEditing choose between create, update and read-only behaviour.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Authorization;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using Permission = BraroLio.Portal.Model.Permission;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups;

[Authorize]
[Route("/Org/{OrgCode}/PurchaseGroups")]
[Route("/Org/{OrgCode}/PurchaseGroups/{PurchaseGroupId:int}")]
public partial class PurchaseGroups
{
    /// <summary>
    /// IconUrl turns this placeholder path into null before saving, so the placeholder is not
    /// stored as a group's icon.
    /// </summary>
    private readonly string _noImage = "img/no-image.png";
    private bool _canAddNewPurchaseGroup;
    private bool _canEditPurchaseGroup;
    private string _searchText = string.Empty;
    private bool _isEditing;
    private bool _isAdding;
    /// <summary>
    /// This is a counter rather than a flag, so overlapping IsBusyFor calls keep IsBusy true until
    /// every one has finished; it is changed and read only through Interlocked.
    /// </summary>
    private long _isBusy;
    private bool _processingUpdateFileRequest;
    private bool _imageUrlUpdated;
    private string _existingImageUrl = string.Empty;
    /// <summary>
    /// _selected is the highlighted list entry, while _current is the detail DTO loaded from the
    /// API and bound to the edit form.
    /// </summary>
    private PurchaseGroupModel _selected = null!;
    private PurchaseGroupDataDto _current = new();
    private PurchaseGroupCustomerItem _selectedCustomer = null!;
    /// <summary>
    /// This is rebuilt from _purchaseGroups on every search, so it is always a copy and never the
    /// source list.
    /// </summary>
    private ICollection<PurchaseGroupModel>? _filteredPurchaseGroups = null!;
    private PurchaseGroupCustomerItem[] _customerList = Array.Empty<PurchaseGroupCustomerItem>();
    private List<PurchaseGroupModel> _purchaseGroups = new();
    private OrgService? _orgService;
    private MudForm _mainForm = null!;
    private List<AlsalioRightPanelDetailView.TabView> _tabViews = new();
    private AlsalioException _saveFileExceptionControl = null!;

    [Inject]
    protected NavigationManager NavManager { get; set; } = default!;

    [Inject]
    public IDialogService DialogService { get; set; } = default!;

    [CascadingParameter]
    public Task<OrgService>? OrgServiceProvider { get; set; }

    [Parameter]
    public int? PurchaseGroupId { get; set; }

    [Parameter]
    public required string OrgCode { get; set; }

    public bool IsBusy => Interlocked.Read(ref _isBusy) > 0;

    protected override async Task OnInitializedAsync()
    {
        // Without a cascading org service the page stays empty, and OnParametersSetAsync also
        // returns early because _orgService stays null.
        if (OrgServiceProvider is null)
            return;

        _orgService = await OrgServiceProvider;

        if (_orgService is null)
            return;

        // The list must load first: RenderListViewAsync sets _selected, and the redirect check
        // below relies on it.
        await RenderListViewAsync();
        _customerList = GetCustomers();

        _canAddNewPurchaseGroup = await _orgService.AllowedAccess("/org/pp/purchase_groups", Permission.Create);
        _canEditPurchaseGroup = await _orgService.AllowedAccess("/org/pp/purchase_groups", Permission.Edit);

        // With no id in the route and a non-empty list, this navigates to the selected group's
        // URL, and the detail then loads through OnParametersSetAsync.
        if (PurchaseGroupId == null && _selected?.Id > 0)
            GoToDetailPage(_selected.Id);

        StateHasChanged();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Nothing is fetched until initialization has set the service and loaded at least one
        // group, so an empty list never shows a detail view.
        if (_orgService is null || _purchaseGroups.Count == 0)
            return;

        // Loads only when the route id differs from the DTO on screen, is positive, and no other
        // load is running. For example, route id 7 while _current holds group 3 fetches group 7.
        if (_current.PurchaseGroupId != PurchaseGroupId && PurchaseGroupId > 0 && !IsBusy)
            await GetDetailViewAsync(PurchaseGroupId.Value);
    }

    private async Task RenderListViewAsync()
    {
        _purchaseGroups = await GetPurchaseGroupsAsync();

        OnSearchingPurchaseGroups(string.Empty);

        if (_purchaseGroups.Count > 0)
        {
            // For route id 5 this picks the entry with Id 5, or null if the list has no such
            // entry. Without a route id it picks the first entry.
            _selected = PurchaseGroupId is > 0
                ? _purchaseGroups.Find(x => x.Id == PurchaseGroupId)!
                : _purchaseGroups[0];
        }
    }

    protected async Task IsBusyFor(Func<Task> unitOfWork)
    {
        Interlocked.Increment(ref _isBusy);
        try
        {
            await unitOfWork();
        }
        finally
        {
            Interlocked.Decrement(ref _isBusy);
        }
    }

    private async Task GetDetailViewAsync(int purchaseGroupId)
    {
        await IsBusyFor(async () =>
        {
            _current = await _orgService!.Api.PurchaseGroup[purchaseGroupId].DataAsync();
            // The loaded icon is kept so that ResetImage can restore it after an upload. The
            // customer is matched from _customerList by id and is null when none matches.
            _existingImageUrl = _current.IconUrl ?? string.Empty;
            _selectedCustomer = Array.Find(_customerList, x => x.CustomerId == _current.CustomerId)!;
            RenderTabView();
        });
    }

    private void GoToDetailPage(int id)
    {
        NavManager.NavigateTo(_orgService!.Url($"/PurchaseGroups/{id}"));
    }

    private void OnSearchingPurchaseGroups(string value)
    {
        _searchText = value;

        _filteredPurchaseGroups = !string.IsNullOrWhiteSpace(value)
            ? _purchaseGroups.Where(i => i.Text.Contains(_searchText, StringComparison.OrdinalIgnoreCase)).ToList()
            : _purchaseGroups.ToList();
    }

    private PurchaseGroupCustomerItem[] GetCustomers()
    {
        return _orgService?.Customers
                .Select(customerItem => new PurchaseGroupCustomerItem()
                    { CustomerCode = customerItem.CustomerCode, CustomerId = customerItem.CustomerId, CustomerName = customerItem.CustomerName })
                .ToArray()
               ?? Array.Empty<PurchaseGroupCustomerItem>();
    }

    private void RenderTabView()
    {
        // The tabs are built only once. Their Component delegates read _current, _selectedCustomer
        // and _isAdding when they render, but DisableTab keeps the _isAdding value from the time
        // the list was built.
        if(_tabViews.Count > 0)
            return;
        
        _tabViews = new List<AlsalioRightPanelDetailView.TabView>()
        {
            new()
            {
                Label = "Agreements",
                DisableTab = _isAdding,
                Component = builder =>
                {
                    builder.OpenComponent(0, typeof(Contracts.PurchaseGroupsContract));
                    // A null contract list or name is passed as an empty value, so the child
                    // component always gets non-null parameters.
                    builder.AddAttribute(1, "PurchaseContractList", _current.ContractList ?? new List<PurchaseContractDataDto>());
                    builder.AddAttribute(2, "PurchaseGroup", _current.PurchaseGroupName ?? string.Empty);
                    builder.AddAttribute(3, "OrgCode", OrgCode);
                    builder.AddAttribute(3, "IsNewGroup", _isAdding);
                    builder.CloseComponent();
                }
            },
            new()
            {
                Label = "Users",
                DisableTab = _isAdding,
                Component = builder =>
                {
                    builder.OpenComponent(0, typeof(Users.PurchaseGroupUsers));
                    // This is null when no customer is selected, as in add mode after
                    // OnAddNewPurchaseGroup.
                    builder.AddAttribute(1, "SelectedPurchaseGroupCustomerId", _selectedCustomer?.CustomerId);
                    builder.AddAttribute(2, "SelectedPurchaseGroupId", _current.PurchaseGroupId);
                    builder.AddAttribute(3, "IsNewPurchaseGroup", _isAdding);

                    builder.CloseComponent();
                }
            }
        };
    }

    private async Task OnSelectedChanged(PurchaseGroupModel pg)
    {
        if (pg == null)
            return;

        // This leaves edit and add mode before navigating; the detail for pg is then fetched by
        // OnParametersSetAsync once the route id changes.
        _isEditing = false;
        _isAdding = false;
        _selected = pg;

        GoToDetailPage(pg.Id);
        await Task.CompletedTask;
    }

    private async Task<List<PurchaseGroupModel>> GetPurchaseGroupsAsync()
    {
        // This is one request for up to Options.MaxPageSize items, and later pages are not
        // requested. A null or empty result gives an empty list.
        var result = await _orgService!.Api.PurchaseGroup.ListAsync(new PurchaseGroupQueryDto { PageSize = Options.MaxPageSize });
        if (result is null || result.Items.Count == 0)
            return new List<PurchaseGroupModel>();

        var list = new List<PurchaseGroupModel>();
        list.AddRange(result.Items.Select(item => new PurchaseGroupModel(item)));
        return list;
    }

    /// <summary>
    /// This is a validation function for the name field: it returns an error message, or null when
    /// the name is valid. The trimmed name is looked up through the API, and any match counts as a
    /// duplicate.
    /// </summary>
    private async Task<string?> IsDuplicatedPurchaseGroupName(string purchaseGroupName)
    {
        if (_orgService is null)
            return "Service is not available yet";

        if (string.IsNullOrWhiteSpace(purchaseGroupName))
            return "Purchase Group Name is required!";

        var result = await _orgService.Api.PurchaseGroup.ListAsync(new PurchaseGroupQueryDto
        {
            PurchaseGroupName = purchaseGroupName.Trim()
        });

        var isDuplicated = result.TotalCount > 0;
        // When editing, matching the selected group's own title ignoring case is allowed. For
        // example, editing "Alpha" and typing "alpha" returns null.
        if (!_isAdding && isDuplicated)
        {
            if (string.Equals(_selected?.Title, purchaseGroupName, StringComparison.OrdinalIgnoreCase))
                return null;
        }

        return isDuplicated ? "Purchase Group name already exists" : null;
    }

    private Task<bool> OnToggleEditMode()
    {
        // Each call flips edit mode and clears the upload flag. In add mode _current is replaced
        // by a DTO built from a new entity, which discards what was typed.
        _isEditing = !_isEditing;
        _imageUrlUpdated = false;

        if (_isAdding)
            _current = new PurchaseGroupDataDto(new Model.Entities.ProgressivePurchasing.PurchaseGroup());

        StateHasChanged();

        return Task.FromResult(true);
    }

    private async Task<bool> OnCancelClick()
    {
        // Single throws unless exactly one list entry has _current's id. The name and icon are
        // restored from that entry before edit mode is toggled off.
        var item = _purchaseGroups.Single(gr => gr.Id == _current.PurchaseGroupId);
        _current.PurchaseGroupName = item.Text;
        _current.IconUrl = item.PictureUrl;
        return await OnToggleEditMode();
    }

    private async Task<bool> OnUpdatePurchaseGroup()
    {
        if (_orgService == null)
            return false;

        // The form is validated first, and nothing is sent to the API when it is invalid.
        await _mainForm.Validate();
        if (!_mainForm.IsValid)
            return false;

        int newId;
        if (_isAdding)
        {
            var purchaseGroupDataDto = await _orgService.Api.PurchaseGroup.CreateAsync( new PurchaseGroupCreateDto
            {
                PurchaseGroupName = _current.PurchaseGroupName?.Trim(),
                IconUrl = IconUrl(_current),
                CustomerId = _current.CustomerId
            });

            newId = purchaseGroupDataDto.PurchaseGroupId;
        }
        else
        {
            // An update sends only the icon URL; the name and customer are sent only on create.
            var purchaseGroupDataDto = await _orgService.Api.PurchaseGroup[_current.PurchaseGroupId].UpdateAsync(new PurchaseGroupUpdateDto
            {
                IconUrl = IconUrl(_current)
            });

            newId = purchaseGroupDataDto.PurchaseGroupId;
        }

        _isAdding = false;
        _isEditing = false;

        // The list is reloaded so a new group appears, then the page navigates to that group's URL
        // to load its detail.
        await RenderListViewAsync();
        GoToDetailPage(newId);

        StateHasChanged();

        return true;
    }

    private string IconUrl(PurchaseGroupDataDto selectedEntity)
    {
        // The placeholder becomes null, and any other value passes through unchanged, including
        // null.
        return selectedEntity.IconUrl == _noImage ? null! : selectedEntity.IconUrl;
    }

    private Task OnAddNewPurchaseGroup()
    {
        // This navigates to the list URL without an id, then clears the detail and selection and
        // enters add mode with the placeholder as the fallback icon.
        var navigatePath = _orgService!.Url("/PurchaseGroups");
        NavManager.NavigateTo(navigatePath);
        _current = new PurchaseGroupDataDto();
        _selected = null!;
        _selectedCustomer = null!;
        _existingImageUrl = _noImage;

        _isEditing = true;
        _isAdding = true;

        return Task.CompletedTask;
    }

    private async Task<IEnumerable<PurchaseGroupCustomerItem>> OnSearchCustomer(string value)
    {
        // An empty query returns every customer; otherwise it returns names that contain the
        // query, ignoring case.
        if (string.IsNullOrEmpty(value))
            return _customerList;

        return await Task.FromResult(_customerList.Where(x => x.CustomerName.Contains(value, StringComparison.InvariantCultureIgnoreCase)));
    }

    private void SelectedCustomerChanged(PurchaseGroupCustomerItem customerItem)
    {
        _selectedCustomer = customerItem;
        // This keeps the form DTO's customer id in step with the autocomplete selection.
        _current.CustomerId = customerItem.CustomerId;
    }

    private async Task OnUploadNewAvatar(IBrowserFile browserFile)
    {
        _processingUpdateFileRequest = true;
        // Clearing the previous error first means only the latest upload's failure is shown.
        _saveFileExceptionControl.Exception = null!;

        try
        {
            if (_orgService is null) return;
            // Files over 512000 bytes are rejected before reading, and OpenReadStream is given the
            // same limit.
            if (browserFile.Size > 512000)
                throw new Exception("File too large");

            var buffer = new byte[browserFile.Size];
            await browserFile.OpenReadStream(512000).ReadExactlyAsync(buffer);
            var base64String = Convert.ToBase64String(buffer);
            if (base64String is null)
                throw new Exception("File could not be converted");
            // The whole file is sent as base64, and a non-empty returned URI becomes the group's
            // icon and marks the image as updated.
            var uri = await _orgService.Api.Me.CreateAvatar(base64String);
            if (!string.IsNullOrWhiteSpace(uri))
            {
                _current.IconUrl = uri;
                _imageUrlUpdated = true;
            }
            else
            {
                throw new Exception("Could not Upload Image - try again ");
            }
        }
        catch (Exception e)
        {
            // Any failure, including the size check, is shown through the exception control
            // instead of being thrown; the finally block clears the processing flag even on the
            // early return.
            _saveFileExceptionControl.Exception = e;
        }
        finally
        {
            _processingUpdateFileRequest = false;
        }
    }

    private bool ResetButtonDisabled()
    {
        // Reset is enabled only when the signed-in user's picture claim is non-empty and differs
        // from the current icon; in every other case it is disabled.
        if (_orgService is not null && (_orgService.ClaimsPrincipal?.Picture() ?? string.Empty) != string.Empty)
        {
            if (_orgService.ClaimsPrincipal!.Picture() != _current.IconUrl)
                return false;
        }

        return true;
    }

    private void ResetImage()
    {
        // This restores the icon loaded with the detail, or the placeholder in add mode, and
        // clears the upload flag.
        _current.IconUrl = _existingImageUrl ?? string.Empty;
        _imageUrlUpdated = false;
    }
}
