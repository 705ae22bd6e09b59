/*
 * Turns account trees into flat lists by walking depth first, so each parent comes just before its
 * descendants. ToAccountFlatList flattens view models that already exist.
 * ToAccountItemViewModelListWithLevel instead builds new view models from CustomerAccountDto trees
 * and records each one's depth in NodeLevel. Both hand a list they create to a private recursive
 * helper, which appends to it, and then return that list.
 */
using System.Collections.Generic;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.ViewModels.Dashboard;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Extensions
{
    public static class ClientCustomerAccountDtoExtension
    {
        /// <summary>
        /// Convert list of <see cref="AccountItemViewModel"/> to flat list of <see cref="AccountItemViewModel"/>
        /// </summary>
        /// <param name="accountItemViewModel"></param>
        /// <returns></returns>
        public static List<AccountItemViewModel> ToAccountFlatList(this List<AccountItemViewModel> accountItemViewModel)
        {
            List<AccountItemViewModel> flatList = new();
            ConvertToAccountFlatList(accountItemViewModel, flatList);
            return flatList;
        }

        private static void ConvertToAccountFlatList(List<AccountItemViewModel> accountItemViewModel, List<AccountItemViewModel> accountList)
        {
            foreach (var item in accountItemViewModel)
            {
                // The parent is added before recursing, so A with children B and C yields A, B, C.
                // Each item's ChildAccounts are left in place.
                accountList.Add(item);

                if (item.ChildAccounts != null && item.ChildAccounts.Count > 0)
                {
                    ConvertToAccountFlatList(item.ChildAccounts, accountList);
                }
            }
        }

        /// <summary>
        /// Convert list of <see cref="CustomerAccountDto"/> to flat list of <see cref="AccountItemViewModel"/> with node level
        /// </summary>
        /// <param name="customerAccDtoList"></param>
        /// <returns></returns>
        public static List<AccountItemViewModel> ToAccountItemViewModelListWithLevel(this List<CustomerAccountDto> customerAccDtoList)
        {
            // flat list of accounts with level of account
            List<AccountItemViewModel> accountList = new();
            // Root accounts start at level 0.
            CalculateNodeLevels(customerAccDtoList, 0, accountList);
            return accountList;
        }

        private static void CalculateNodeLevels(List<CustomerAccountDto> nodes, int level, List<AccountItemViewModel> accountVmList)
        {
            // Address becomes PhysicalAddress, and AccountName is passed through TruncateString
            // with 30 before it is stored.
            foreach (var node in nodes)
            {
                // assign NodeLevel
                accountVmList.Add(new AccountItemViewModel
                {
                    AccountNumber = node.AccountNumber,
                    AccountId = node.AccountId,
                    IsHasChild = node.IsHasChild,
                    SiteCode = node.SiteCode,
                    PhysicalAddress = node.Address,
                    ParentAccountId = node.ParentAccountId,
                    AccountName = node.AccountName.TruncateString(30),
                    NodeLevel = level,
                    Path = node.Path,
                });

                // calculate ChildAccount node level
                if (node.ChildAccount != null && node.ChildAccount.Count > 0)
                {
                    // Children get their parent's level plus one. Root A (0) with child B (1),
                    // whose child is C (2), followed by A's next child D (1), gives A0, B1, C2, D1
                    // in that order.
                    CalculateNodeLevels(node.ChildAccount, level + 1, accountVmList);
                }
            }
        }
    }
}
