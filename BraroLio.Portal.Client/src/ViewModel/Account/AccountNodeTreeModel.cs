/*
 * Extends an account node with the tree-grid members, so accounts can show in a tree grid with
 * levels and children.
 */
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Account;

public class AccountNodeTreeModel : AccountNodeDto, IAlsalioTreeGridBase
{
    public int Id { get; set; }
    public int Level { get; set; }
    public bool ShowChild { get; set; }
    /// <summary>
    /// Starts null, and Name starts empty.
    /// </summary>
    public IEnumerable<IAlsalioTreeGridBase> Children { get; set; }
    public string DisplayName { get; set; }
    public string Name { get; set; } = string.Empty;
}
