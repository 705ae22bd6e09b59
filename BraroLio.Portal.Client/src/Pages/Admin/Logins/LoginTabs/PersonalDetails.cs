/*
 * Edits a login's personal details and switches its active state. OnInitialized exposes
 * SavePersonalDetails as UpdateProfileInfo and SetLoginStatus as ActivateUser through
 * PortalDetailParameters, and forwards the parent's GetProfileInfo. Both actions call the core
 * Login endpoint for UserData.LoginId. Each one replaces UserData with the login the server
 * returns, calls StateHasChanged and shows a snackbar message on failure.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Components.UI.Profile;
using BraroLio.Portal.Client.Components.UI.AlsalioForm;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Logins.LoginTabs
{
    [Authorize]
    public partial class PersonalDetails : MenuPageComponentBase
    {
        [Inject]
        public required PortalClipboardService ClipboardService { get; set; }

        [Inject]
        public required ISnackbar SnackBar { get; set; }
        /// <summary>
        /// The Data of the selected user
        /// </summary>
        [Parameter]
        public UserViewModel UserData { get; set; } = new UserViewModel();
        /// <summary>
        /// Parent callbacks. Only GetProfileInfo is read, and it is forwarded unchanged.
        /// </summary>
        [Parameter]
        public PortalProfileDetailParameters PortalDetailParametersFromParent { get; set; }
            = new PortalProfileDetailParameters();
        /// <summary>
        /// Indicates whether there are errors
        /// </summary>
        [Parameter]
        public bool HasError { get; set; } = false;

        /// <summary>
        /// The Type of content to be displayed (DETAIL or EDIT)
        /// </summary>
        [Parameter]
        public ProfileContentType Type { get; set; }



        /// <summary>
        /// Contains all the parameters to the details (personal and organisation) page
        /// </summary>
        PortalProfileDetailParameters PortalDetailParameters = null!;


        /// <summary>
        /// Assigns the field declared with null!. It must run before anything reads
        /// PortalDetailParameters.
        /// </summary>
        protected override void OnInitialized()
        {
            PortalDetailParameters = new()
            {
                ClipboardService = ClipboardService,
                AppNotifier = AppNotifier,
                NavManager = NavManager,
                BaseUri = NavManager.BaseUri,
                UpdateProfileInfo = SavePersonalDetails,
                ActivateUser = SetLoginStatus,
                GetProfileInfo = PortalDetailParametersFromParent?.GetProfileInfo,
            };
        }

        public async Task SavePersonalDetails()
        {
            try
            {
                // An empty Mobile string is sent as null, so a cleared field does not reach the
                // server as "". The other fields are sent exactly as entered.
                LoginUpdateDto loginUpdateDto = new()
                {
                    UserName = UserData.Name,
                    GivenName = UserData.FirstName,
                    FamilyName = UserData.LastName,
                    Mobile = UserData.Mobile == "" ? null : UserData.Mobile,
                    UserIdentifier = UserData.UserIdentifier,
                };

                // The server's returned login replaces the local edits, so the view shows what was
                // actually saved.
                UserData = (await PortalService.Core.Login[UserData.LoginId].UpdateAsync(loginUpdateDto)).ToUserViewModel();
                StateHasChanged();
                OnUpdateLoginSuccess();
            }
            catch (Exception)
            {
                // Any exception from the call or the mapping gives the same generic message, and
                // the details are discarded.
                OnSaveLoginFailed();
            }
        }

        public async Task SetLoginStatus(bool isActivate)
        {
            // Without a service it returns silently and shows no message.
            if (PortalService == null)
            {
                return;
            }

            try
            {
                // Can't change status of your own user profile
                if (UserData.LoginId == LoginData!.LoginId)
                {
                    SnackBar.ShowSnackBar("Cannot change the user status of your own profile");
                    return;
                }

                // True calls ActivateAsync and false calls DeActivateAsync. Either call returns
                // the updated login, which replaces UserData.
                if (isActivate)
                {
                    UserData = (await PortalService.Core.Login[UserData.LoginId].ActivateAsync()).ToUserViewModel();
                    StateHasChanged();
                }
                else
                {
                    UserData = (await PortalService.Core.Login[UserData.LoginId].DeActivateAsync()).ToUserViewModel();
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                // Shows the exception's own message, unlike the generic text used when a save
                // fails.
                SnackBar.ShowSnackBar(ex.Message);
            }
        }
        private void OnSaveLoginFailed()
        {
            SnackBar.ShowSnackBar("Save Failed");
        }

        private void OnUpdateLoginSuccess()
        {
            // Passes Severity.Success, unlike the other messages in this component.
            SnackBar.ShowSnackBar("Save Success", Severity.Success);
        }
    }
}
