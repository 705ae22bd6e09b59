/*
 * Shows and edits one user's profile. The user, the org list, the group list and the callbacks all
 * arrive as parameters, and the component keeps a snapshot of ten editable fields in ExistingUser.
 * The snapshot is taken on the first render and whenever parameters arrive without an error; when
 * HasError is set, the snapshot is copied back into User instead. Image uploads are checked,
 * resized and base64-encoded before going through SaveData, which compares User with the snapshot.
 * Org, group and role toggles replace the matching list entry with a fresh copy and pass the
 * change to callbacks on ProfileDetailParameters.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Client.Enums;
using Microsoft.AspNetCore.Components.Forms;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Model.Entities;
using BraroLio.Common.Enums;

namespace BraroLio.Portal.Client.Components.UI.Profile
{
    [Authorize]
    public partial class AlsalioPortalProfileDELETE : MenuPageComponentBase
    {
      
        [Parameter] public BraroLio.Portal.Model.Interface.UserDataDto User { get; set; } = new();
        [Parameter] public List<BraroLio.Portal.Model.Interface.LoginDataDto.LoginOrgUser> OrgList { get; set; }
        [Parameter] public List<PortalGroupViewModel> GroupList { get; set; }
        [Parameter] public PortalProfileDetailParameters ProfileDetailParameters { get; set; } = new();
        [Parameter] public string OriginFrom { get; set; }
        [Parameter] public bool IsLoading { get; set; }
        [Parameter] public bool HasError { get; set; }
        [Parameter] public ProfileContentType Type { get; set; }
        private bool _success;
        private string[] _errors = Array.Empty<string>();
        /// <summary>
        /// Starts true; only CloseAlert sets it false, so once closed the alert stays hidden for
        /// the rest of this component's lifetime.
        /// </summary>
        private bool _showOrgAlert = true;
        /// <summary>
        /// Set to true when the signed-in user matches the shown user; nothing here sets it back to
        /// false.
        /// </summary>
        private bool _isOwnProfile = false;

        /// <summary>
        /// Follows User.Status after every render: Active and New count as on, and every other
        /// status counts as off.
        /// </summary>
        private bool ActiveSwitch { get; set; }
        /// <summary>
        /// Snapshot of the ten editable fields. It is the baseline for HasUserChanged and the
        /// source for the restore in OnParametersSet; status, ids and org data are not part of it.
        /// </summary>
        private BraroLio.Portal.Model.Interface.UserDataDto ExistingUser  { get; set; }
        

        /// <summary>
        /// Runs after each render. GetProfile and the snapshot run only on the first render, while
        /// the switch state and the own-profile flag are recomputed every time.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await GetProfile();
                CloneObject();
            }
            if (User.Status == LoginStatus.Active || User.Status == LoginStatus.New)
            {
                ActiveSwitch = true;
            }
            else
            {
                ActiveSwitch = false;
            }


            // LoginData comes from the base class and holds the signed-in identity.
            if (LoginData.UserIdentifier == User.UserIdentifier)
            {
                _isOwnProfile = true;
            }
        }
        /// <summary>
        /// Blazor calls this whenever the parent passes parameters. On error the snapshot is kept
        /// as it is and copied into User, so values entered before the failed save are replaced by
        /// the last accepted ones; otherwise the incoming User becomes the new baseline.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (HasError)
            {
                if (ExistingUser is not null)
                {
                    // A null User is replaced by an empty one so the restore has an object to
                    // write into.
                    User ??= new();
                    User.UserName = ExistingUser.UserName;
                    User.Email = ExistingUser.Email;
                    User.GivenName = ExistingUser.GivenName;
                    User.Name = ExistingUser.Name;
                    User.FamilyName = ExistingUser.FamilyName;
                    User.Mobile = ExistingUser.Mobile;
                    User.Locale = ExistingUser.Locale;
                    User.Language = ExistingUser.Language;
                    User.PictureUrl = ExistingUser.PictureUrl;
                    User.ImageData = ExistingUser.ImageData;
                    StateHasChanged();
                }
                return;
            }
            CloneObject();
        }

        /// <summary>
        /// Builds a new object from User's field values, so later assignments to User's properties
        /// leave the baseline unchanged; when User is null, the previous snapshot stays.
        /// </summary>
        private void CloneObject()
        {
            if (User is not null)
            {

            
            ExistingUser = new BraroLio.Portal.Model.Interface.UserDataDto()
            {
                UserName = User.UserName,
                Email = User.Email,
                GivenName = User.GivenName,
                Name = User.Name,
                FamilyName = User.FamilyName,
                Mobile = User.Mobile,
                Locale = User.Locale,
                Language = User.Language,
                PictureUrl = User.PictureUrl,
                ImageData = User.ImageData
                 
            };
        }
        }
        /// <summary>
        /// Only raises the loading flag and completes at once; no data is fetched here.
        /// </summary>
        private Task GetProfile()
        {
            IsLoading = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The "dialog" origin closes the dialog through its callback; any other origin, null
        /// included, navigates to the current org's Home page.
        /// </summary>
        private void CloseProfileDialog()
        {
            if (OriginFrom == "dialog")
            {
                ProfileDetailParameters.CloseDialog();
            }
            else
            {
                ProfileDetailParameters.NavManager?.NavigateTo(GetOrgHref("Home"), false, false);
            }
        }

        /// <summary>
        /// Files larger than 65536 bytes are first re-requested as images that fit 640 by 640 in
        /// the same content type, and the read allows at most 512000 bytes. The base64 text is then
        /// limited to 92160 characters, which is 69120 raw bytes, since base64 turns every 3 bytes
        /// into 4 characters. A 60000-byte image gives 80000 characters and is accepted; a
        /// 75000-byte one gives 100000 and is rejected with a snackbar.
        /// </summary>
        private async Task UploadFiles(IBrowserFile imageFile)
        {
            if (ValidateProfileImage(imageFile))
            {
                if (imageFile.Size > 65536)
                {
                    imageFile = await imageFile.RequestImageFileAsync(imageFile.ContentType, 640, 640);
                }

                // The buffer is sized from the possibly resized file. The stream is read until
                // the buffer is full or the stream ends.
                var buffer = new byte[imageFile.Size];
                using var stream = imageFile.OpenReadStream(maxAllowedSize: 512000);
                var totalRead = 0;
                while (totalRead < buffer.Length)
                {
                    var read = await stream.ReadAsync(buffer, totalRead, buffer.Length - totalRead);
                    if (read == 0) { break; }
                    totalRead += read;
                }

                var imageData = Convert.ToBase64String(buffer);

                if (imageData.Length > 92160)
                {
                    ProfileDetailParameters?.ShowSnackBar?.Invoke("Selected file exceeds the maximum file size", MudBlazor.Severity.Error, "");
                    return;
                }
                // Image is not among the required-field cases in SaveData, so this save depends
                // only on HasUserChanged.
                User.ImageData = imageData;
                SaveData(PersonalDetails.Image);
            }
        }

        /// <summary>
        /// The sub-path loses its leading and trailing slashes, and the result loses a trailing
        /// slash. With org code ORG1, "/Profile/42/" becomes "Org/ORG1/Profile/42".
        /// </summary>
        private string GetOrgHref(string subUri)
        {
            var path = "Org/" + ProfileDetailParameters.AppNotifier?.CurrentOrgCode + "/" + subUri.Trim('/');
            return path.TrimEnd('/');
        }

        private void CopyTextToClipboard()
        {
            var uri = "";

            if (User == null)
            {
                return;
            }

            // User links go under the current org's profile path, and Login links use a fixed path
            // with the login id. Any other type leaves the relative part empty, so BaseUri alone
            // is copied.
            switch (Type)
            {
                case ProfileContentType.User:
                    uri = GetOrgHref("Profile/" + User.UserId);
                    break;
                case ProfileContentType.Login:
                    uri = "Orgs/Logins/" + User.LoginId;
                    break;
            }

            var pathUrl = ProfileDetailParameters.BaseUri + uri;
            ProfileDetailParameters?.ClipboardService?.CopyToClipboard(pathUrl);
        }

        private void CloseAlert()
        {
            _showOrgAlert = false;
        }

        /// <summary>
        /// For the five listed fields, saving that field while its value is the empty string stops
        /// here. A null value does not match these cases and goes on to the change check, and other
        /// fields such as Image skip these checks.
        /// </summary>
        private void SaveData(PersonalDetails field)
        {
            if (User == null)
            {
                return;
            }

            switch (field)
            {
                case PersonalDetails.GivenName when User.GivenName == "":
                case PersonalDetails.FamilyName when User.FamilyName == "":
                case PersonalDetails.UserName when User.UserName == "":
                case PersonalDetails.Email when User.Email == "":
                case PersonalDetails.Mobile when User.Mobile == "":
                    return;
            }
           
                // has profile data changed?
                if (HasUserChanged(User))
                {
                // load spinner
                IsLoading = true;

                _ = ProfileDetailParameters.UpdateProfileInfo;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Passes the current switch state to the ActivateUser callback, when one is set, and waits
        /// for it to finish.
        /// </summary>
        private async Task OnActivationChanged()
        {
            IsLoading = true;
            if (ProfileDetailParameters.ActivateUser != null)
            {
                ActiveSwitch = ActiveSwitch;
                await ProfileDetailParameters.ActivateUser(ActiveSwitch);
            }
        }

        /// <summary>
        /// Finds the org entry by OrgId and replaces it with a new instance whose selection flag is
        /// the toggle value, with a null toggle counting as false. The chosen org's code, id and
        /// user id are then copied onto User.
        /// </summary>
        private void OnOrgChanged(bool? active, BraroLio.Portal.Model.Interface.LoginDataDto.LoginOrgUser selectedOrg)
        {
            if (OrgList is null)
            {
                return;
            }

            IsLoading = true;

            var selOrg = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);
            var index = OrgList.IndexOf(selOrg);

            var org = new BraroLio.Portal.Model.Interface.LoginDataDto.LoginOrgUser
            {
                 OrgId =selOrg.OrgId,
                 OrgCode = selOrg.OrgCode,
                 OrgName = selOrg.OrgName,
                 OrgUserId = selOrg.OrgUserId,
                 OrgUserName = selOrg.OrgUserName,
                 IsSelectedOrg = active.GetValueOrDefault()
            };

            // IndexOf returns -1 when no entry matched, and in that case the list is left as it
            // was.
            if (index != -1)
            {
                OrgList[index] = org;
            }

            StateHasChanged();

            User.OrgCode = selOrg.OrgCode;
            User.OrgId = selOrg.OrgId;
            User.UserId = selOrg.UserId;

            _ = ProfileDetailParameters.CreateOrDeleteUser;
        }

        /// <summary>
        /// Looks up the group by GroupId and returns early when none matches. It then replaces the
        /// list entry with a copy whose flag is the checkbox value, with null counting as false,
        /// and hands that copy and the same flag to CreateOrRemoveMembership.
        /// </summary>
        private async void OnGroupChanged(bool? isChecked, PortalGroupViewModel selectedGroup)
        {
            if (GroupList is null)
            {
                return;
            }

            IsLoading = true;

            var selGroup = GroupList.FirstOrDefault(gr => gr.GroupId == selectedGroup.GroupId);
            if (selGroup == null) { return; }

            var index = GroupList.IndexOf(selGroup);


            var group = new PortalGroupViewModel
            {
                OrgId = selGroup.OrgId,
                GroupId = selGroup.GroupId,
                GroupName = selGroup.GroupName,
                UserId = selGroup.UserId,
                OrgCode = selGroup.OrgCode,
                MembershipId = selGroup.MembershipId,
                IsSelectedGroup = isChecked.GetValueOrDefault()
            };

            if (index != -1)
            {
                GroupList[index] = group;
            }
            await ProfileDetailParameters.CreateOrRemoveMembership(isChecked.GetValueOrDefault(), group);
        }

        /// <summary>
        /// Rebuilds the org entry with role flags taken from the chosen role: Admin sets only
        /// IsAdmin, Owner sets only IsOwner, and None clears both. Any other role leaves both flags
        /// unset by this code. The callback gets the role and the org that was passed in, not the
        /// rebuilt entry, and the page re-renders only after the callback completes.
        /// </summary>
        private async void OnRoleChanged(UserRole role, BraroLio.Portal.Model.Interface.LoginDataDto.LoginOrgUser selectedOrg)
        {
            IsLoading = true;

            if (OrgList is null)
            {
                return;
            }

            var selOrg = OrgList.FirstOrDefault(or => or.OrgId == selectedOrg.OrgId);
            var index = OrgList.IndexOf(selOrg);

            var org = new BraroLio.Portal.Model.Interface.LoginDataDto.LoginOrgUser
            {
                OrgId = selOrg.OrgId,
                OrgCode = selOrg.OrgCode,
                OrgName = selOrg.OrgName,
                OrgUserId = selOrg.OrgUserId,
                OrgUserName = selOrg.OrgUserName,
                IsSelectedOrg = (bool)selOrg.IsSelectedOrg
            };

            if (role == UserRole.Admin)
            {
                org.IsAdmin = true;
                org.IsOwner = false;
            }
            else if(role == UserRole.Owner)
            {
                org.IsOwner = true;
                org.IsAdmin = false;
            }
            else if(role == UserRole.None)
            {
                org.IsOwner = false;
                org.IsAdmin = false;
            }

            if (index != -1)
            {
                OrgList[index] = org;
            }

            await ProfileDetailParameters.UpdateUserRole(role, selectedOrg);

            StateHasChanged();
        }

        /// <summary>
        /// Compares the ten snapshot fields one by one with the new values. The first difference
        /// makes the result true, and a null argument counts as unchanged.
        /// </summary>
        private bool HasUserChanged(BraroLio.Portal.Model.Interface.UserDataDto newUserDataDto)
        {
            if (newUserDataDto is not null)
            {
                return ExistingUser?.UserName != newUserDataDto.UserName ||
                    ExistingUser.GivenName != newUserDataDto.GivenName ||
                    ExistingUser.FamilyName != newUserDataDto.FamilyName ||
                    ExistingUser.Name != newUserDataDto.Name ||
                    ExistingUser.Email != newUserDataDto.Email ||
                    ExistingUser.Mobile != newUserDataDto.Mobile ||
                    ExistingUser.Locale != newUserDataDto.Locale ||
                    ExistingUser.Language != newUserDataDto.Language ||
                    ExistingUser.PictureUrl != newUserDataDto.PictureUrl ||
                    ExistingUser.ImageData != newUserDataDto.ImageData;
            }
            return false;
        }

        /// <summary>
        /// Only the declared content type is checked, by its "image/" prefix; the file's bytes are
        /// not inspected here. The error snackbar is shown only when both the parameters and the
        /// callback exist.
        /// </summary>
        private bool ValidateProfileImage(IBrowserFile imageFile)
        {
            if (!imageFile.ContentType.StartsWith("image/"))
            {
                if ((ProfileDetailParameters != null) && (ProfileDetailParameters.ShowSnackBar != null))
                {
                    ProfileDetailParameters.ShowSnackBar("Selected file type is not allowed", MudBlazor.Severity.Error, "");
                }
                return false;
            }

            return true;
        }
    }
}
