using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Users;

[Authorize]
public partial class Users : ComponentBase
{
    /// <summary>
    /// A list row wraps a UserItemDto; the badge shows the user's sign-in status. Detail, the
    /// selected org and the group list are filled in when the row is opened.
    /// </summary>
    public class UserModel
    {
        public UserDataDto Detail { get; set; } = null!;

        public int Id => Source.UserId;

        public string Text => Source.Name;

        public string Title => Source.Name;

        public string SubText => Source.UserName;

        public string PictureUrl => Source.PictureUrl;

        public Color StatusColor => Source.Status switch
        {
            LoginStatus.Active => Color.Success,
            LoginStatus.Disabled => Color.Error,
            _ => Color.Warning
        };

        public string Icon => Source.Status switch
        {
            LoginStatus.Active => Icons.Material.Filled.Check,
            LoginStatus.Disabled => Icons.Material.Filled.Block,
            _ => Icons.Material.Filled.Schedule
        };

        public LoginDataDto.LoginOrgUser SelectedOrg { get; set; } = new();

        public List<PortalGroupViewModel>? GroupList { get; set; }

        public UserItemDto Source { get; set; } = new UserItemDto();
    }
}
