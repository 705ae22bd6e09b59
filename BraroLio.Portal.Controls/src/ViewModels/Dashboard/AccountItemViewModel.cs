/*
 * Account record that can hold child accounts of its own type, so a list of these forms a nested
 * account tree.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public class AccountItemViewModel
    {
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string PhysicalAddress { get; set; }
        public string SiteCode { get; set; }
        public bool IsHasChild { get; set; }
        public int? ParentAccountId { get; set; }   
        /// <summary>
        /// Starts as an empty list, so children can be added without a null check.
        /// </summary>
        public List<AccountItemViewModel> ChildAccounts { get; set; } = new();
        public int NodeLevel { get; set; }
        public string Path { get; set; }
    }
}
