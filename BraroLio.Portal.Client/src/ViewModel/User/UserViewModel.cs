using BraroLio.Portal.Model.Entities;
using static BraroLio.Portal.Model.Interface.LoginDataDto;

namespace BraroLio.Portal.Client.ViewModel.User;

/// <summary>
/// A user or login as the user screens show it, filled from login or user data.
/// </summary>
public class UserViewModel
{
    public int UserId { get; set; }
    public int LoginId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string UserIdentifier { get; set; } = string.Empty;
    public string? Mobile { get; set; }
    public string PictureUrl { get; set; } = string.Empty;
    /// <summary>The user's organisation codes as one text.</summary>
    public string Orgs { get; set; } = string.Empty;
    /// <summary>The login's organisations.</summary>
    public List<LoginOrgUser> OrgList { get; set; } = [];
    public string Role { get; set; } = string.Empty;
    public LoginStatus Status { get; set; }
    public DateTime LastLogin { get; set; }
    public bool IsAdmin { get; set; }
    public bool IsOwner { get; set; }
    public bool IsActive { get; set; }
    public string? DefaultHome { get; set; } = string.Empty;
}
