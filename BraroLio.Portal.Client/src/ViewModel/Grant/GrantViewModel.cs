/*
 * Describes one grant of a permission on a resource to a group within an org. It carries an
 * optional expiry, deny and clear flags, and the access type. It also holds group and resource
 * names for display.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Client.Enums;

namespace BraroLio.Portal.Client.ViewModel.Grant;

public class GrantViewModel
{
    public int GrantId { get; set; }
    public int OrgId { get; set; }
    /// <summary>
    /// Resource id
    /// </summary>
    public int ResourceId { get; set; }
    public int GroupId { get; set; }
    public Permission Permission { get; set; }

    /// <summary>
    /// Nullable, so a grant may carry no expiry time.
    /// </summary>
    public DateTime? ExpiryDateTime { get; set; }
    public bool Deny { get; set; }
    public bool Clear { get; set; }
    /// <summary>
    /// User Access or Role Access
    /// </summary>
    public AccessType AccessType { get; set; }

    public string GroupName { get; set; } = string.Empty;
    public string ResourceName { get; set; } = string.Empty;
}
