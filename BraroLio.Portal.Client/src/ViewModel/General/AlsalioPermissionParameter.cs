/*
 * Describes a permission requirement: a resource name, the permission kind needed on it, and an
 * optional role.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.ViewModel.General;

public class AlsalioPermissionParameter
{
    public string Resource { get; set; } = string.Empty;
    public Permission Permission { get; set; }
    public string? Role { get; set; }
}
