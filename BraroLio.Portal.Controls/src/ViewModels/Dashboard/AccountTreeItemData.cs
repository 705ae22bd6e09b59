/*
 * Tree item for an account, built through its constructor. Only the id is required, CanExpand
 * defaults to true, and ChildAccounts is never null after construction.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public class AccountTreeItemData
    {
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string PhysicalAddress { get; set; }
        public string SiteCode { get; set; }
        public bool CanExpand { get; set; }
        /// <summary>
        /// Get-only, so only the constructor sets the list. Callers can still add to or remove from
        /// the list itself.
        /// </summary>
        public List<CustomerAccountDto> ChildAccounts { get; }
        /// <summary>
        /// Has no initializer and the constructor does not set it, so it is null until assigned.
        /// </summary>
        public HashSet<AccountTreeItemData> TreeItems { get; set; }
        public AccountTreeItemData(int id, string accountNumber = null, string accountName = null, string siteCode = null,string physicalAddress = null, bool canExpand = true, List<CustomerAccountDto> ChildAccounts = null)
        {
            AccountId = id;
            AccountNumber = accountNumber;
            AccountName = accountName;
            SiteCode = siteCode;
            PhysicalAddress = physicalAddress;
            CanExpand = canExpand;
            // The parameter has the same name as the property, so "this." selects the property. A
            // null argument becomes an empty list.
            this.ChildAccounts = ChildAccounts ?? new List<CustomerAccountDto>();
        }
    }
}
