/*
 * Lists the permission grants of one group, lets the user edit them inline, narrows the list by
 * search text and adds grants through a dialog. OnInitializedAsync awaits the cascading
 * OrgService, and every later fetch and save goes through it, so they all do nothing until it is
 * set. OnParametersSetAsync and the other reload paths call GetGrantListDataAsync, which records
 * the group it loaded and turns the returned grant DTOs into view models. StartedEditingItem
 * stores a snapshot that CanceledEditingItem puts back when a commit is refused or fails.
 * GetAccessType and OnChangeAccessType convert between permission flags and the access-type preset
 * shown to the user.
 */
using BlazorDownloadFile;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Severity = MudBlazor.Severity;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.ViewModel;
using BraroLio.Portal.Client.ViewModel.Grant;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Client.Pages.Admin.Groups.Groups;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.Permission
{
    [Authorize]
    public partial class PermissionsAllocationForGroups
    {
        private GrantQueryDto _grantQueryParams = new GrantQueryDto();
        private string _grantSearchString = string.Empty;
        /// <summary>
        /// Query chips for the search box; UpdateGrantQueryItems replaces the contents so the list
        /// holds one item after each update.
        /// </summary>
        private List<QueryItemViewModel> GrantQueryItems = new List<QueryItemViewModel>() { };
        /// <summary>
        /// Snapshot of the row's Permission and AccessType taken when editing starts;
        /// CanceledEditingItem reads it and assumes it is set.
        /// </summary>
        private GrantViewModel? itemBeforeEdit;
        private OrgService? _orgService;
        private bool _isLoading = false;
        private string _errorMessage = string.Empty;
        private string _message = string.Empty;
        private bool _isSuccess = false;
        private AlsalioFilterGroup? _alsalioFilterGroupRef;
        bool _loading;

        [Inject]
        public ISnackbar? SnackBar { get; set; }

        [Inject]
        public IDialogService DialogService { get; set; } = null!;

        [CascadingParameter]
        public Task<OrgService>? OrgServiceProvider { get; set; }

        [Parameter]
        public string? OrgCode { get; set; }

        [Parameter]
        public SelectedGroupModel? GroupData { get; set; }


        [Parameter]
        public bool CanEditGroup { get; set; }

        [Parameter]
        public bool NewGroup { get; set; } = false;

        /// <summary>
        /// Raw DTOs from the last successful fetch, passed to the add dialog as ExistingGrants.
        /// </summary>
        private List<GrantItemDto> _existingGrants = new List<GrantItemDto>();

        /// <summary>
        /// The group whose grants this instance last loaded; OnParametersSetAsync compares against it
        /// to skip a reload when the same group is passed again.
        /// </summary>
        public int GroupId { get; set; } = 0;

        /// <summary>
        /// Each load assigns a new list, but it is cleared first so that a render during the await
        /// never shows the previous group's rows.
        /// </summary>
        private List<GrantViewModel> GrantsList { get; set; } = new List<GrantViewModel>();

        private string _titleButtonAdd = "Add Permission";

        /// <summary>
        /// Page 1 with the maximum page size, so one request returns up to Options.MaxPageSize
        /// grants; FilterValuesChanged replaces it and every reload reuses it.
        /// </summary>
        public GrantQueryDto _grantQuery = new GrantQueryDto() { PageNum = 1, PageSize = Options.MaxPageSize };

        private DialogOptions _editDialogOptions = new DialogOptions() { FullWidth = true };

        /// <summary>
        /// A single text input labelled Search; its own callback only writes the value to the
        /// console.
        /// </summary>
        private List<AlsalioFilterItem> FilterItems { get; set; } = new List<AlsalioFilterItem>()
        {
            new AlsalioFilterItem()
            {
                FilterType = AlsalioFilterType.Input,
                Label = "Search",
                GridStyle = "padding:28px 12px 12px 12px",
                ValuesChanged =  (string value) =>
                {
                    Console.WriteLine("Search: "+value);
                    return Task.CompletedTask ;
                },
                Width = 6
            },
        };


        /// <summary>
        /// Without a cascading provider the method returns before the base call, _orgService stays
        /// null, and every later load returns an empty list and commits do nothing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (OrgServiceProvider == null)
                return;
            _errorMessage = string.Empty;
            _isSuccess = false;
            _orgService = await OrgServiceProvider;
            await base.OnInitializedAsync();
        }


        protected override async Task OnParametersSetAsync()
        {
            // A GroupId of 0 means no group is selected, so the rows are dropped and the stored
            // GroupId is reset; selecting any real group afterwards then triggers a fetch.
            if (GroupData!.GroupId == 0)
            {
                GrantsList.Clear();
                GroupId = 0;
                return;
            }
            // The list is fetched only when the selected group changes, or on this instance's first
            // load. Other parameter updates, such as CanEditGroup, reuse the list already loaded.
            if (GroupData.GroupId != GroupId)
            {
                _loading = true;
                GrantsList.Clear();
                GrantsList = await GetGrantListDataAsync(_grantQuery);
                _loading = false;
            }

            StateHasChanged();
        }

        /// <summary>
        /// The spinner flag is rendered before the await so it shows while the filtered list is
        /// fetched.
        /// </summary>
        private async Task FilterValuesChanged(Dictionary<string, string> values)
        {
            _loading = true;
            StateHasChanged();

            _grantQuery = ToGrantQueryDto(values);
            GrantsList.Clear();
            GrantsList = await GetGrantListDataAsync(_grantQuery);

            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Every filter change starts again at page 1 with the maximum page size, keeping only the
        /// search text.
        /// </summary>
        private GrantQueryDto ToGrantQueryDto(Dictionary<string, string> filterItems)
        {
            var result = new GrantQueryDto() { PageNum = 1, PageSize = Options.MaxPageSize };

            // The indexer throws if the dictionary has no "Search" key, so callers must supply it.
            var searchString = filterItems["Search"];

            if (searchString != null) result.Search = searchString;

            return result;
        }

        private void CanceledEditingItem(GrantViewModel grantView)
        {
            grantView.Permission = itemBeforeEdit!.Permission;
            grantView.AccessType = itemBeforeEdit!.AccessType;
        }


        /// <summary>
        /// Saves one edited row: the access type is recomputed, the DTO is validated, the user's
        /// access is checked, and only then is the update sent. A refusal or any exception puts
        /// back the pre-edit values through CanceledEditingItem.
        /// </summary>
        private async Task CommittedItemChanges(GrantViewModel grantView)
        {
            if (_orgService is null)
                return;
            _isLoading = true;
            // Checkbox edits can leave flags that match no preset, for example Read | Write, which
            // becomes Custom here before saving.
            grantView.AccessType = GetAccessType(grantView.Permission);
            var updateDto = new GrantUpdateDto()
            {
                Permission = grantView.Permission,
            };
            try
            {
                await ValidationHelper.ValidateDto(updateDto, new GrantUpdateDtoValidator());
                // If the current user may not assign this permission on this resource, no update
                // is sent and the row goes back to its snapshot.
                bool hasPermission = await _orgService.AllowedAccess(grantView.ResourceName, grantView.Permission);
                if (hasPermission)
                {
                    await _orgService.Api.Grant[grantView.GrantId].UpdateAsync(updateDto);
                    _isSuccess = true;
                    _isLoading = false;
                }
                else
                {
                    _isSuccess = false;
                    _errorMessage = $"You do not have sufficient access to update permission {grantView.ResourceName} with {grantView.Permission}. Please contact system administrator";
                    _isLoading = false;
                    CanceledEditingItem(grantView);
                    StateHasChanged();
                }
            }
            catch (Exception)
            {
                _isSuccess = false;
                _errorMessage = "Something Happened in the system. Please contact system administrator";
                _isLoading = false;
                CanceledEditingItem(grantView);
                StateHasChanged();

            }
        }

        /// <summary>
        /// Must run before any commit or cancel on the row, because both read itemBeforeEdit.
        /// </summary>
        private void StartedEditingItem(GrantViewModel grantView)
        {
            _message = string.Empty;
            // Exact, case-sensitive match on the resource name "/org"; other names clear the
            // warning.
            if (grantView.ResourceName.Equals("/org"))
            {
                _message = "Warning you are granting access to a parent resource";
            }
            // A new object holds the values, so later edits to grantView leave the snapshot
            // unchanged.
            itemBeforeEdit = new GrantViewModel() { Permission = grantView.Permission, AccessType = grantView.AccessType };
        }

        private bool HavePermission(Model.Permission currentPermission, Model.Permission permission)
        {
            return currentPermission.Granted(permission);
        }

        /// <summary>
        /// An unchecked or null box both remove the flag; for example, unchecking Write on Read |
        /// Write leaves Read.
        /// </summary>
        private void OnChangePermission(bool? isChecked, Model.Permission permission, GrantViewModel currentObj)
        {
            if (isChecked.HasValue && isChecked.Value)
            {
                currentObj.Permission = currentObj.Permission.Grant(permission);
            }
            else
            {
                currentObj.Permission = currentObj.Permission.Deny(permission);
            }
        }

        /// <summary>
        /// Only exact flag sets match a preset. Read alone is ReadOnly, Read | Write | Create |
        /// Delete is CRUD, and adding Execute gives All. Anything else, such as Read | Execute, is
        /// Custom.
        /// </summary>
        private AccessType GetAccessType(Model.Permission permission)
        {
            switch (permission)
            {
                case Model.Permission.None:
                    return AccessType.None;
                case Model.Permission.Read:
                    return AccessType.ReadOnly;
                case Model.Permission.Read | Model.Permission.Write | Model.Permission.Create | Model.Permission.Delete:
                    return AccessType.CRUD;
                case Model.Permission.Read | Model.Permission.Write | Model.Permission.Create | Model.Permission.Delete | Model.Permission.Execute:
                    return AccessType.All;
                default:
                    return AccessType.Custom;
            }
        }

        /// <summary>
        /// Choosing Custom has no preset, so it falls to the default: Permission becomes None while
        /// AccessType stays Custom until the flags are edited.
        /// </summary>
        private void OnChangeAccessType(AccessType accessType, GrantViewModel grantViewModel)
        {
            grantViewModel.AccessType = accessType;
            switch (accessType)
            {
                case AccessType.None:
                    grantViewModel.Permission = Model.Permission.None;
                    break;
                case AccessType.ReadOnly:
                    grantViewModel.Permission = Model.Permission.Read;
                    break;
                case AccessType.CRUD:
                    grantViewModel.Permission = Model.Permission.Read | Model.Permission.Write | Model.Permission.Create | Model.Permission.Delete;
                    break;
                case AccessType.All:
                    grantViewModel.Permission = Model.Permission.Read | Model.Permission.Write | Model.Permission.Create | Model.Permission.Delete | Model.Permission.Execute;
                    break;
                default:
                    grantViewModel.Permission = Model.Permission.None;
                    break;
            }
        }

        /// <summary>
        /// Display labels for the access-type selector; any value without a case shows as "Custom".
        /// </summary>
        private string GetAccessTypeText(AccessType accessType)
        {
            switch (accessType)
            {
                case AccessType.None:
                    return "None";
                case AccessType.ReadOnly:
                    return "Read only";
                case AccessType.CRUD:
                    return "CRUD";
                case AccessType.All:
                    return "All";
                default:
                    return "Custom";
            }
        }
        /// <summary>
        /// Fetches the grants of the current group with the given query and maps each to a view
        /// model. It also stores the raw DTOs for the add dialog. On any exception it shows an
        /// error snackbar and returns an empty list.
        /// </summary>
        private async Task<List<GrantViewModel>> GetGrantListDataAsync(GrantQueryDto? queryDto = null)
        {
            try
            {
                if (_orgService is null)
                    return new List<GrantViewModel>();

                // GroupId is updated before the request, so after a failed fetch
                // OnParametersSetAsync treats the same group as loaded and does not retry.
                GroupId = GroupData?.GroupId ?? GroupId;

                _existingGrants = (await _orgService.Api.Group[(GroupId)].Grants.ListAsync(queryDto)).Items;
                return _existingGrants.Select(grantItem => new GrantViewModel()
                {
                    ResourceName = grantItem.ResourceName,
                    Clear = grantItem.Clear,
                    Deny = grantItem.Deny,
                    ExpiryDateTime = grantItem.ExpiresDateTimeUtc.ToLocalTime(),
                    GrantId = grantItem.GrantId,
                    OrgId = grantItem.OrgId,
                    Permission = grantItem.Permission,
                    ResourceId = grantItem.ResourceId,
                    GroupId = grantItem.GroupId,
                    AccessType = GetAccessType(grantItem.Permission)
                }).ToList();
            }
            catch
            {
                ShowSnackBar("Something Happened in the system. Please contact system administrator", Severity.Error);
            }

            return new List<GrantViewModel>();
        }

        /// <summary>
        /// Updates only the local query state and the chips; it does not fetch any grants.
        /// </summary>
        private void GrantSearchStringChanged(string text)
        {
            _grantSearchString = text;
            UpdateGrantQueryParamsToCurrentState();
        }

        private void UpdateGrantQueryParamsToCurrentState()
        {
            UpdateGrantQueryParams(new GrantQueryDto
            {
                Search = _grantSearchString,
            });
        }

        private void UpdateGrantQueryParams(GrantQueryDto queryDto)
        {
            // _grantQueryParams starts non-null, so this guard returns only if it is set to null
            // elsewhere.
            if (_grantQueryParams == null) return;

            UpdateGrantQueryItems(queryDto);

            _grantQueryParams.Search = queryDto.Search;
        }

        private void UpdateGrantQueryItems(GrantQueryDto queryDto)
        {
            GrantQueryItems.Clear();
            GrantQueryItems.Add(new QueryItemViewModel()
            {
                Value = queryDto.Search,
                Type = nameof(queryDto.Search)
            });
        }

        /// <summary>
        /// Opens the add-grants dialog with the current group and its existing grants. A result of
        /// true reloads the list, a cancel clears the error, and a missing or false result sets the
        /// generic error message.
        /// </summary>
        private async Task ShowAddNewGrantDialog()
        {
            var parameters = new DialogParameters
            {
                { "GroupId", GroupId },
                { "OrgCode", OrgCode! },
                { "GroupName", GroupData!.GroupName },
                { "ExistingGrants", _existingGrants }
            };

            // NoHeader hides MudBlazor's dialog title bar; the overlay gets the full extra-large
            // width cap, but FullWidth is off.
            var options = new DialogOptions { MaxWidth = MaxWidth.ExtraLarge, FullWidth = false, NoHeader = true };
            var dialg = DialogService?.Show<AddGrantsOverlay>(null, parameters, options);
            var result = await dialg!.Result!;
            if (result.Canceled)
            {
                _isSuccess = false;
                _loading = false;
                _errorMessage = "";
            }
            else
            {
                if (result.Data != null && (bool)result.Data == true)
                {
                    await LoadGrantList();
                    _isSuccess = true;
                }
                else
                {
                    _isSuccess = false;
                    _loading = false;
                    _errorMessage = "Something Happened in the system. Please contact system administrator";
                }
            }
        }

        /// <summary>
        /// Reloads with the current _grantQuery, so an active search filter stays applied after
        /// grants are added.
        /// </summary>
        private async Task LoadGrantList()
        {
            _loading = true;
            GrantsList.Clear();
            GrantsList = await GetGrantListDataAsync(_grantQuery);

            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Clearing first leaves only the newest message on screen; the position is set on the
        /// shared snackbar configuration, so it also applies to later messages.
        /// </summary>
        private void ShowSnackBar(string message, Severity type, string position = Defaults.Classes.Position.TopCenter)
        {
            if (SnackBar != null)
            {
                SnackBar.Clear();
                {
                    SnackBar.Configuration.PositionClass = position;
                }
                SnackBar.Add(message, type);
            }
            StateHasChanged();
        }
    }
}
