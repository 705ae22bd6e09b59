/*
 * Account record whose child accounts are CustomerAccountDto objects rather than nested records of
 * this type.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls.ViewModels.Dashboard
{
    public class AccountNodeViewModel
    {
        public int AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string PhysicalAddress { get; set; }
        public string SiteCode { get; set; }
        public bool IsHasChild { get; set; }
        public int? ParentAccountId { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is only null if null is assigned.
        /// </summary>
        public List<CustomerAccountDto> ChildAccounts { get; set; } = new();
    }
}
