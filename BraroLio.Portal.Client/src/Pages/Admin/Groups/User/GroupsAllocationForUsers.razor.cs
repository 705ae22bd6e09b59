/*
 * Lists the users in a group and lets an editor filter them, add users through a dialog and remove
 * memberships. The parent supplies the list and two callbacks: OnFetchUsers reloads the list for a
 * query, and OnDeleteMembership removes one user. The search filter becomes a UserQueryDto kept in
 * _userQuery, so the list reloads with the same search after users are added. Each parameter
 * update clears the success flag and error message. _isLoading and _loading mark work in progress
 * while a call is awaited.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using static BraroLio.Portal.Client.Pages.Admin.Groups.Groups;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.User
{
    [Authorize]
    public partial class GroupsAllocationForUsers : ComponentBase
    {
        [Inject] AlsalioPortalService PortalService { get; set; }
        [Inject] public IDialogService DialogService { get; set; }


        [Parameter, EditorRequired] public required List<UserViewModel> UsersList { get; set; }
        [Parameter] public SelectedGroupModel? GroupData { get; set; }
        [Parameter] public Func<UserQueryDto, Task<List<UserViewModel>>>? OnFetchUsers { get; set; }
        [Parameter] public Func<int, Task>? OnDeleteMembership { get; set; }
        [Parameter] public string OrgCode { get; set; }
        [Parameter] public bool CanEditGroup { get; set; }
        [Parameter] public bool NewGroup { get; set; }

        private bool _isLoading;
        private bool _isSuccess;
        private string _title = "Add User";
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Starts at page one with the largest page size. It is replaced on each filter change and
        /// reused when the list reloads after users are added.
        /// </summary>
        public UserQueryDto _userQuery = new UserQueryDto { PageNum = 1, PageSize = Options.MaxPageSize };
        private AlsalioFilterGroup _alsalioFilterGroupRef;
        private bool _loading;
        /// <summary>
        /// The single search field. Its own ValuesChanged handler only writes the value to the
        /// console.
        /// </summary>
        private List<AlsalioFilterItem> FilterItems { get; set; } = new List<AlsalioFilterItem>()
        {
            new AlsalioFilterItem{FilterType = AlsalioFilterType.Search, Label = "Search", GridStyle = "padding:28px 12px 12px 12px", ValuesChanged = value =>
            {
                Console.WriteLine($"Search: {value}");
                return Task.CompletedTask;
            }, Width = 6},
        };

        public GroupsAllocationForUsers()
        {
        }

        /// <summary>
        /// Clears the status from the previous action whenever the parent passes new parameters.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            _isSuccess = false;
            _errorMessage = string.Empty;
            return base.OnParametersSetAsync();
        }

        private string GetUserUrl(UserViewModel userViewModel) => $"/Org/{OrgCode}/Users/{userViewModel.UserId}";

        /// <summary>
        /// Shows the loading state before awaiting the parent's fetch, then re-renders with the
        /// returned list.
        /// </summary>
        private async Task FilterValuesChanged(Dictionary<string, string> values)
        {
            _loading = true;
            StateHasChanged();
            _userQuery = ToUserQueryDto(values);
            UsersList = await OnFetchUsers(_userQuery);
            _loading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Builds a new first-page query, so paging resets on every filter change. Only a non-null
        /// search text is copied into it.
        /// </summary>
        private UserQueryDto ToUserQueryDto(Dictionary<string, string> filterItems)
        {
            var userQuery = new UserQueryDto { PageNum = 1, PageSize = Options.MaxPageSize };

            var search = filterItems["Search"];
            if(search != null)
            {
                userQuery.Search = search;
            }

            return userQuery;
        }

        private async void ShowAddNewUserDialog()
        {
            _isLoading = true;

            try
            {
                // Offers only the organisation's non-admin users who are not already in this
                // group, compared by UserId.
                var users = (await PortalService.MemoryCacheApi.GetNonAdminUsers(OrgCode)).Items.Where(user => !UsersList.Select(us => us.UserId).ToList().Contains(user.UserId)).ToList();

                var parameter = new DialogParameters
                {
                    { nameof(AddUserToGroupOverlay.GroupId), GroupData.GroupId },
                    { nameof(AddUserToGroupOverlay.UsersList), users },
                    { nameof(AddUserToGroupOverlay.GroupName), GroupData.GroupName },
                    { nameof(AddUserToGroupOverlay.ExistingUserIds), UsersList.Select(us => us.UserId).ToList() }
                };

                var options = new DialogOptions
                {
                    MaxWidth = MaxWidth.Medium, FullWidth = true, NoHeader = true
                };

                // The dialog does the adding itself. This component only waits for it to close and
                // reads whether it was cancelled.
                var result = await DialogService.Show<AddUserToGroupOverlay>(null, parameter, options).Result;

                // Cancelling resets the status flags and leaves the list unchanged.
                if (result.Canceled)
                {
                    _isSuccess = false;
                    _loading = false;
                    _errorMessage = "";
                    _isLoading = false;
                    StateHasChanged();
                    return;
                }

                // Reloads with the current query so that new members appear under the active
                // search.
                UsersList = await OnFetchUsers(_userQuery);
            }
            catch (Exception)
            {
                _errorMessage = "Error while adding this user to the selected group";
            }

            _isLoading = false;
            StateHasChanged();
        }

        private async void OnUserDelete(int userId)
        {
            // Nothing happens unless the deletion is confirmed.
            var result = await DialogService.ConfirmDelete();

            if (result)
            {
                _isLoading = true;
                StateHasChanged();

                try
                {
                    await OnDeleteMembership(userId);
                    // Only the success flag is set here; UsersList is not refetched by this
                    // method.
                    _isSuccess = true;
                }
                catch (Exception)
                {
                    _errorMessage = "Error while deleting this user from the selected group";
                }

                _isLoading = false;
                StateHasChanged();
            }
        }
    }
}
