/*
 * Renders the portal's top app bar as a Blazor component built in C#, using AuthorizeView to pick
 * one of two layouts from the current authentication state. Signed-in users get a menu button that
 * notifies the parent through LeftMenuClicked, the configured logo, a user menu with profile,
 * log-out and organisation-switch entries, and an avatar. Anonymous users get the logo and a
 * log-in button. The logo comes from the cascaded ClientConfig and all user details come from the
 * User parameter, so the parent must supply both before rendering. Menu clicks go through
 * NavigationManager to reach the profile page, the logout route or another organisation.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Configuration;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;

namespace BraroLio.Portal.Client.Shared
{
    [Authorize]
    public class AlsalioPortalAppBar : ComponentBase
    {
        /// <summary>
        /// Icon values are raw SVG child markup passed to MudBlazor's Icon and EndIcon attributes
        /// and rendered as given, so any edit must keep them valid SVG fragments.
        /// </summary>
        private const string MenuIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h18v-2H3v2zm0-5h18v-2H3v2zm0-7v2h18V6H3z\"/>";

        private const string ExpandIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59L12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>";

        private const string ProfileIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><circle cx=\"10\" cy=\"8\" r=\"4\"/><path d=\"M10.67,13.02C10.45,13.01,10.23,13,10,13c-2.42,0-4.68,0.67-6.61,1.82C2.51,15.34,2,16.32,2,17.35V20h9.26 C10.47,18.87,10,17.49,10,16C10,14.93,10.25,13.93,10.67,13.02z\"/><path d=\"M20.75,16c0-0.22-0.03-0.42-0.06-0.63l1.14-1.01l-1-1.73l-1.45,0.49c-0.32-0.27-0.68-0.48-1.08-0.63L18,11h-2l-0.3,1.49 c-0.4,0.15-0.76,0.36-1.08,0.63l-1.45-0.49l-1,1.73l1.14,1.01c-0.03,0.21-0.06,0.41-0.06,0.63s0.03,0.42,0.06,0.63l-1.14,1.01 l1,1.73l1.45-0.49c0.32,0.27,0.68,0.48,1.08,0.63L16,21h2l0.3-1.49c0.4-0.15,0.76-0.36,1.08-0.63l1.45,0.49l1-1.73l-1.14-1.01 C20.72,16.42,20.75,16.22,20.75,16z M17,18c-1.1,0-2-0.9-2-2s0.9-2,2-2s2,0.9,2,2S18.1,18,17,18z\"/></g></g>";

        private const string LogoutIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 7l-1.41 1.41L18.17 11H8v2h10.17l-2.58 2.58L17 17l5-5zM4 5h8V3H4c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h8v-2H4V5z\"/>";

        private const string OrgIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M17,11V3H7v4H3v14h8v-4h2v4h8V11H17z M7,19H5v-2h2V19z M7,15H5v-2h2V15z M7,11H5V9h2V11z M11,15H9v-2h2V15z M11,11H9V9h2 V11z M11,7H9V5h2V7z M15,15h-2v-2h2V15z M15,11h-2V9h2V11z M15,7h-2V5h2V7z M19,19h-2v-2h2V19z M19,15h-2v-2h2V15z\"/></g>";

        private const string LoginIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M11,7L9.6,8.4l2.6,2.6H2v2h10.2l-2.6,2.6L11,17l5-5L11,7z M20,19h-8v2h8c1.1,0,2-0.9,2-2V5c0-1.1-0.9-2-2-2h-8v2h8V19z\"/></g>";

        [Inject]
        NavigationManager Navigation { get; set; } = default!;

        /// <summary>
        /// An ancestor CascadingValue supplies this, and ImageUrl reads it on every render of
        /// either layout, so it must be present before the first render.
        /// </summary>
        [CascadingParameter]
        public ClientConfig ClientConfig { get; set; } = default!;

        /// <summary>
        /// Defaults to an empty UserInfo, so if the parent omits it the bar shows no organisation
        /// entries, an empty avatar text and a disabled profile item.
        /// </summary>
        [Parameter, EditorRequired]
        public UserInfo User { get; set; } = new();

        /// <summary>
        /// Raised by the menu button; the parent decides what opening or closing the left drawer
        /// means.
        /// </summary>
        [Parameter, EditorRequired]
        public EventCallback<int> LeftMenuClicked { get; set; }

        protected string ImageUrl => ClientConfig.MenuPageLogoWebUrl;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

        }


        private async Task DrawerToggleStart()
        {
            await LeftMenuClicked.InvokeAsync();
        }


        /// <summary>
        /// Uses the WebAssembly authentication NavigateToLogout extension, so the navigation to
        /// this route is marked as a sign-out request rather than a plain URL change.
        /// </summary>
        private void BeginLogOut()
        {
            Navigation.NavigateToLogout("authentication/logout");
        }

        /// <summary>
        /// Reached from the My Profile menu item, which stays disabled while User.CurrentOrg is
        /// empty.
        /// </summary>
        public void OnProfileClick()
        {
            Navigation.NavigateToOrgPage("Profile");
        }


        private string SearchString { get; set; } = string.Empty;

        /// <summary>
        /// Called from each organisation entry with the name captured for that entry.
        /// </summary>
        private void GotoOrg(string orgCode)
        {
            Navigation.NavigateToOrg(orgCode, true);

        }

        /// <summary>
        /// AuthorizeView checks the cascaded authentication state and renders one of the two
        /// fragments. The state argument is ignored because both layouts read only User and
        /// ClientConfig.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // The lambda returns the method group as a RenderFragment, so the bar is rebuilt each
            // time AuthorizeView renders this branch.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => BuildAuthorizedBar));
            builder.AddAttribute(2, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => BuildAnonymousBar));
            builder.CloseComponent();
        }

        private void BuildAuthorizedBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAppBar>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ToolBarClass", "pe-0");
            // Sequence numbers are fixed literals for each call site, because Blazor's diffing
            // matches frames by them between renders; they must not be computed at run time.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MudIconButton>(4);
                bar.AddAttribute(5, "Icon", MenuIcon);
                bar.AddAttribute(6, "Color", Color.Inherit);
                bar.AddAttribute(7, "Class", "me-5");
                bar.AddAttribute(8, "Edge", Edge.Start);
                // Creating the callback with this as receiver means Blazor re-renders this bar
                // after the parent's handler finishes.
                bar.AddAttribute(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DrawerToggleStart));
                bar.AddAttribute(10, "data-cy-ref", "alsalio-portal-draw-nav-menu");
                bar.CloseComponent();

                bar.OpenComponent<MudImage>(11);
                bar.AddAttribute(12, "Src", ImageUrl);
                bar.AddAttribute(13, "Style", "max-width: 180px; max-height: 40px");
                bar.CloseComponent();

                bar.OpenComponent<MudSpacer>(14);
                bar.CloseComponent();

                bar.OpenComponent<MudMenu>(15);
                // TruncateString with a limit of 10 shortens the name before it becomes the menu
                // label, while the avatar below still receives the full name.
                bar.AddAttribute(16, "Label", ClientStringExtension.TruncateString(User.Name, 10));
                bar.AddAttribute(17, "AnchorOrigin", Origin.BottomRight);
                bar.AddAttribute(18, "TransformOrigin", Origin.TopRight);
                bar.AddAttribute(19, "Color", Color.Inherit);
                bar.AddAttribute(20, "Class", "ps-2 app-bar-menu-login-name py-0");
                bar.AddAttribute(21, "EndIcon", ExpandIcon);
                bar.AddAttribute(22, "data-cy-ref", "alsalio-portal-current-user-name");
                // The menu items are built by BuildUserMenu each time the menu renders its
                // content.
                bar.AddAttribute(23, "ChildContent", (RenderFragment)BuildUserMenu);
                bar.CloseComponent();

                bar.OpenComponent<MudAvatar>(24);
                bar.AddAttribute(25, "Square", true);
                bar.AddAttribute(26, "Color", Color.Primary);
                bar.AddAttribute(27, "Variant", Variant.Filled);
                bar.AddAttribute(28, "Style", "width: 64px; height: 64px;");
                bar.AddAttribute(29, "ChildContent", (RenderFragment)(avatar =>
                {
                    // The picture is used when PictureUrl has any non-whitespace text. An empty or
                    // blank value such as "  " falls through to the name text, and the return
                    // keeps both from rendering.
                    if (!string.IsNullOrWhiteSpace(User.PictureUrl))
                    {
                        avatar.OpenComponent<MudImage>(30);
                        avatar.AddAttribute(31, "Src", User.PictureUrl);
                        avatar.AddAttribute(32, "Alt", User.Name);
                        avatar.CloseComponent();
                        return;
                    }

                    avatar.AddContent(33, User.Name);
                }));
                bar.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildUserMenu(RenderTreeBuilder menu)
        {
            menu.OpenComponent<MudMenuItem>(0);
            menu.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnProfileClick));
            // Profile navigation needs a current organisation, so the item is disabled when
            // CurrentOrg is null or empty.
            menu.AddAttribute(2, "Disabled", string.IsNullOrEmpty(User.CurrentOrg));
            menu.AddAttribute(3, "IconSize", Size.Small);
            menu.AddAttribute(4, "Icon", ProfileIcon);
            menu.AddAttribute(5, "ChildContent", (RenderFragment)(item => item.AddContent(6, "My Profile")));
            menu.CloseComponent();

            menu.OpenComponent<MudDivider>(7);
            menu.CloseComponent();

            menu.OpenComponent<MudMenuItem>(8);
            menu.AddAttribute(9, "IconSize", Size.Small);
            menu.AddAttribute(10, "Icon", LogoutIcon);
            menu.AddAttribute(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginLogOut));
            menu.AddAttribute(12, "ChildContent", (RenderFragment)(item => item.AddContent(13, "Log Out")));
            menu.CloseComponent();

            // Switch entries appear only when there is more than one organisation; with one or
            // none, the menu ends at Log Out. With two organisations, one divider and two items
            // are added.
            if (User.AlternativeOrgs.Count > 1)
            {
                menu.OpenComponent<MudDivider>(14);
                menu.CloseComponent();

                foreach (var org in User.AlternativeOrgs)
                {
                    menu.OpenComponent<MudMenuItem>(15);
                    menu.AddAttribute(16, "IconSize", Size.Small);
                    menu.AddAttribute(17, "Icon", OrgIcon);
                    // The foreach variable is new on each iteration, so each lambda navigates to
                    // its own organisation rather than the last one in the list.
                    menu.AddAttribute(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GotoOrg(org)));
                    menu.AddAttribute(19, "ChildContent", (RenderFragment)(item => item.AddContent(20, org)));
                    menu.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Shown when AuthorizeView finds no authorised user. It has no menu button and reads no
        /// user data, only the logo and a link to the login route.
        /// </summary>
        private void BuildAnonymousBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudAppBar>(0);
            builder.AddAttribute(1, "Elevation", 0);
            builder.AddAttribute(2, "ToolBarClass", "pe-0");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(bar =>
            {
                bar.OpenComponent<MudImage>(4);
                bar.AddAttribute(5, "Src", ImageUrl);
                bar.AddAttribute(6, "Alt", "");
                bar.AddAttribute(7, "Class", "ms-10 ps-5");
                bar.AddAttribute(8, "Height", 32);
                bar.CloseComponent();

                bar.OpenComponent<MudSpacer>(9);
                bar.CloseComponent();

                bar.OpenComponent<MudButton>(10);
                // Href makes the button a link to the login route instead of calling a handler on
                // this component.
                bar.AddAttribute(11, "Href", "authentication/login");
                bar.AddAttribute(12, "Variant", Variant.Filled);
                bar.AddAttribute(13, "DropShadow", false);
                bar.AddAttribute(14, "Ripple", false);
                bar.AddAttribute(15, "Size", Size.Large);
                bar.AddAttribute(16, "EndIcon", LoginIcon);
                bar.AddAttribute(17, "data-cy-ref", "alsalio-portal-btn-login");
                bar.AddAttribute(18, "Color", Color.Primary);
                bar.AddAttribute(19, "Style", "width: 192px; height: 100%; border-radius: 0;");
                bar.AddAttribute(20, "ChildContent", (RenderFragment)(button => button.AddContent(21, "LOG IN")));
                bar.CloseComponent();
            }));
            builder.CloseComponent();
        }


        /// <summary>
        /// Plain data holder filled by the parent. This component reads Name, CurrentOrg,
        /// AlternativeOrgs and PictureUrl, and does not read IsActive or Customers.
        /// </summary>
        public class UserInfo
        {
            public bool IsActive { get; set; }

            public string Name { get; set; } = string.Empty;

            public string CurrentOrg { get; set; } = string.Empty;

            public List<string> AlternativeOrgs { get; set; } = new();

            /// <summary>
            /// Nullable with no default, unlike the lists above, which start empty.
            /// </summary>
            public List<Model.Interface.UserDataDto.CustomerItem>? Customers { get; set; }

            public string PictureUrl { get; set; } = string.Empty;
        }
    }


}
