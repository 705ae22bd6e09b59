/*
 * Tree-grid row for an account. It extends AccountNodeDto and implements IAlsalioTreeGridBase, so
 * a grid can nest rows of any type that implements the interface.
 */
using System.Collections.Generic;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public class AccountNodeTreeModel : AccountNodeDto, IAlsalioTreeGridBase
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Level { get; set; }

        public bool ShowChild { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public IEnumerable<IAlsalioTreeGridBase> Children { get; set; }

        /// <summary>
        /// Forwards to the ClassName and IsHasChild inherited from AccountNodeDto, so the grid and
        /// the DTO share one stored value.
        /// </summary>
        string IAlsalioTreeGridBase.ClassName { get => ClassName; set { ClassName = value; } }
        bool IAlsalioTreeGridBase.IsHasChild { get => IsHasChild; set { IsHasChild = value; } }

        public string DisplayName { get; set; }
    }
}
