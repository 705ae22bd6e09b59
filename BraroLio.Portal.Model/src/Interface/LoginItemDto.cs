/*
 * Flattens Login entities into list rows. Select projects each login into a LoginItemDto with a
 * role label and a space-separated list of organisation codes.
 */
using System.Linq;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class LoginItemDto
{

    public int LoginId { get; set; }

    public string Email { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public string UserIdentifier { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string GivenName { get; set; } = string.Empty;

    public string FamilyName { get; set; } = string.Empty;

    public string Mobile { get; set; }

    public string PictureUrl { get; set; } = string.Empty;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LoginStatus Status { get; set; }

    public string DefaultHome { get; set; } = string.Empty;

    public string Role { get; set; } = string.Empty;

    public string Orgs { get; set; } = string.Empty;

    public DateTime LastLogin { get; set; }

    public bool IsAlsalioAdmin { get; set; }

    public bool IsAlsalioOwner { get; set; }

    /// <summary>
    /// Returns a deferred IQueryable; nothing runs until the caller enumerates it.
    /// </summary>
    public static IQueryable<LoginItemDto> Select(IQueryable<Login> sourceList)
    {
        return sourceList.Select(
        source => new LoginItemDto
        {
            Email = source.Email,
            LoginId = source.LoginId,
            UserIdentifier = source.UserIdentifier,
            GivenName = source.GivenName,
            FamilyName = source.FamilyName,
            Mobile = source.Mobile,
            PictureUrl = source.PictureUrl,
            LastLogin = source.LastLogin,
            Status = source.Status,
            Name = source.Name,
            UserName = source.UserName,
            Role = source.IsAlsalioAdmin ? "Admin" : (source.IsAlsalioOwner ? "Owner" : "User"),
            Orgs = string.Join(" ", source.Users
                .Where(us => us.Org != null && us.Org.IsPortalCore == false)
                .Select(us => us.Org.OrgCode)
                .ToList()),
            IsAlsalioAdmin = source.IsAlsalioAdmin,
            IsAlsalioOwner = source.IsAlsalioOwner,
            DefaultHome = source.DefaultHome
        }
        );
    }
}
