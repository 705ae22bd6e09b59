/*
 * Shows the users of one group in a server-paged grid and lets the user add or remove group
 * memberships. OnInitialized wires GetTableDataAsync as the grid's data source and attaches Add
 * and Delete buttons. Each grid load queries the group's users and also caches them in _users,
 * which the Add dialog later reads to exclude existing members. Delete asks for confirmation,
 * finds the membership for the chosen user, deletes it and reloads the grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;
using MudBlazor;
using BraroLio.Portal.Controls.Dialogs;
using BraroLio.Portal.Client.Pages.Admin.Groups;
using BraroLio.Portal.Client.ViewModel.Group;
using Microsoft.AspNetCore.Components.Web;
using BraroLio.Common.Extensions;
using Common.Exceptions;
using static BraroLio.Portal.Client.Pages.Admin.Groups.Groups;

namespace BraroLio.Portal.Client.Pages.Admin.Groups.User
{
    [Authorize]
    public partial class GroupUserAllocation : MenuPageComponentBase
    {
        /// <summary>
        /// Rebuilt on every grid load from the current page of results, so a grid load must have
        /// run before the Add button is used.
        /// </summary>
        private List<UserViewModel> _users;
        private AlsalioGridPageParameters<UserViewModel> _gridPageParameters;
        /// <summary>
        /// Used to call Reload after a membership is added or deleted; it must be assigned before
        /// any button handler runs.
        /// </summary>
        private AlsalioGrid<UserViewModel> _alsalioUserTable;

        [Inject] public ISnackbar SnackBar { get; set; }
        /// <summary>
        /// Its GroupId scopes the user and membership queries, while GroupData1 supplies the id and
        /// name passed to the Add dialog.
        /// </summary>
        [Parameter] public GroupViewModel GroupData { get; set; }

        [Parameter] public SelectedGroupModel GroupData1 { get; set; }

        [Inject] public IDialogService DialogService { get; set; }

        protected override void OnInitialized()
        {
            // Both buttons require Write permission on "/org/group", and the grid calls
            // GetTableDataAsync with its TableState whenever it needs data.
            _gridPageParameters = new AlsalioGridPageParameters<UserViewModel>
            {
                ServerDataApiAsync = GetTableDataAsync,
                ButtonParameters =
                [
                    new AlsalioButtonParameter<UserViewModel>()
                        .WithButtonText("Add User")
                        .WithPermission(new AlsalioPermissionParameter
                        {
                            Permission = Model.Permission.Write,
                            Resource = "/org/group",
                        })
                        .WithOnClickAsync(OnClickAddMembership),
                    new AlsalioButtonParameter<UserViewModel>()
                        .WithButtonText("Delete")
                        .WithPermission(new AlsalioPermissionParameter
                        {
                            Permission = Model.Permission.Write,
                            Resource = "/org/group",
                        })
                        .WithOnClickAsync(OnClickDeleteMembership)
                ],
            };
        }
        private async Task OnClickAddMembership(UserViewModel userViewModel)
        {
            await ShowAddNewUserDialog();
        }

        private async Task OnClickDeleteMembership(UserViewModel userViewModel)
        {
            // confirm delete dialog
            var deleteConfirmed = await ShowConfirmDeleteDialog();

            if (deleteConfirmed)
            {
                await DeleteMembership(userViewModel.UserId);
            }
            // The grid reloads whether or not the delete was confirmed.
            _alsalioUserTable.Reload();
        }

        private async Task<bool> ShowConfirmDeleteDialog()
        {
            var parameters = new DialogParameters
            {
                {"ContentText", "Do you really want to delete this record? This process cannot be undone."},
                {"ButtonText", "Delete"},
                {"Color", Color.Error}
            };

            var options = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.ExtraSmall
            };

            var dialog = await DialogService.ShowAsync<AlsalioDialog>("Delete", parameters, options);
            var result = await dialog.Result;

            // A null result is treated as not confirmed, so closing the dialog without choosing
            // cancels the delete.
            if (result!.Data == null)
                return false;
            return (bool)result.Data!;
        }
        private async Task<TableData<UserViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            // The grid's filters and paging state are turned into one user query, scoped to the
            // current org code and this group's id.
            var searchResult = await PortalService?.Org[AlsalioPortalService.OrgCode].Group[GroupData.GroupId].Users.ListAsync(filterItems.ToUserQueryDto(state));
            
            var gridItems = searchResult.Items.Select(l => l.ToUserViewModel()).ToList();

            // StateHasChanged is requested only when the page returned at least one row.
            if (gridItems.Any())
            {
                this.StateHasChanged();
            }

            // The role is derived from two flags by GetRole, so a user with IsAdmin and IsOwner
            // both true is listed as "Admin".
            _users = searchResult.Items.Select(userItem => new UserViewModel
            {
                Name = userItem.Name,
                Email = userItem.Email,
                UserIdentifier = userItem.UserIdentifier,
                Mobile = userItem.Mobile,
                PictureUrl = userItem.PictureUrl,
                Orgs = userItem.OrgCode,
                Role = GetRole(userItem.IsAdmin, userItem.IsOwner),
                Status = userItem.Status,
                LastLogin = userItem.LastLogin,
                UserId = userItem.UserId
            }).ToList();
            return new TableData<UserViewModel> { Items = gridItems, TotalItems = searchResult.TotalCount };
        }

        /// <summary>
        /// Admin takes precedence over Owner, and a user with neither flag gets "User".
        /// </summary>
        private string GetRole(bool isAdmin, bool isOwner)
        {
            if (isAdmin)
                return "Admin";

            if (isOwner)
                return "Owner";

            return "User";
        }

        /// <summary>
        /// Any snackbars already shown are cleared first, so only the newest message is visible at
        /// the chosen position.
        /// </summary>
        private void ShowSnackBar(string message, Severity type, string position = Defaults.Classes.Position.TopCenter)
        {
            if (SnackBar is not null)
            {
                SnackBar.Clear();
                SnackBar.Configuration.PositionClass = position;
                SnackBar.Add(message, type);
            }

            StateHasChanged();
        }

        private async Task DeleteMembership(int userId)
        {
            try
            {
                // Memberships are not keyed by user, so the group's memberships are filtered by
                // user id and the first match is taken.
                var membershipIdResult = await PortalService?.Org[AlsalioPortalService.OrgCode]
                    .Group[GroupData.GroupId].Memberships
                    .ListAsync(new MembershipQueryDto() { UserId = userId });

                var existingMembershipId = membershipIdResult?.Items?.FirstOrDefault()?.MembershipId;

                // A user with no membership in this group ends in the catch below and shows the
                // generic error.
                if (existingMembershipId is null)
                    throw new AlsalioInvalidReferenceException($"Invalid userId {userId}");

                int membershipId = existingMembershipId!.Value;
                // For a non-positive id, the warning is shown and the throw then reaches the
                // catch, whose ShowSnackBar clears it and shows the generic error instead.
                if (membershipId > 0)
                {
                    await PortalService?.Org[AlsalioPortalService.OrgCode].Membership[membershipId].DeleteAsync();
                    _alsalioUserTable.Reload();
                    StateHasChanged();
                }
                else
                {
                    ShowSnackBar("Invalid membershipId", Severity.Warning);
                    throw new AlsalioInvalidReferenceException($"Invalid membershipId {membershipId}");
                }
            }
            catch (Exception)
            {
                // Every failure, including service call errors, is swallowed here and reported
                // only as this error message.
                ShowSnackBar("Something happened in the system. Please contact system administrator.", Severity.Error);
            }
        }

        private async Task ShowAddNewUserDialog()
        {
            // Awaiting the dialog's Result means the grid reload below happens only after the
            // dialog closes.
            await DialogService?.Show<AddUserOverlay>(null, new DialogParameters {
                {"GroupId", GroupData1.GroupId},
                {"GroupName", GroupData1.GroupName},
                {"ExistingUserIds", _users.Select(us => us.UserId).ToList()} //this shifts the data to the new dialog and avoids the user to be able to select a user allready existing in the group
            },
            new DialogOptions() {
                MaxWidth = MaxWidth.Large, FullWidth = true, NoHeader = true
            }).Result;
            _alsalioUserTable.Reload();
        }
    }
}
