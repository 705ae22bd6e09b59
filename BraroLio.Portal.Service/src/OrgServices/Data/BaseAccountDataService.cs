/*
 * Resolves the account number to its AccountId while enforcing read access. Owners and admins pass
 * once the account exists. Other users must be linked to the account's customer, or be assigned an
 * account whose number appears in this account's Path. Failures surface as
 * AlsalioNotFoundException or AlsalioArgumentException.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service.OrgServices.Data
{
    
    /// <summary>
    /// This is the base class for all Account data services, Any query needs to be set in this class only and each service call this.
    /// </summary>
    public abstract class BaseAccountDataService
    {
        protected readonly InternalContext InternalContext;
        protected readonly string          AccountNumber;

        protected BaseAccountDataService(InternalContext internalContext, string accountNumber)
        {
            InternalContext = internalContext;
            AccountNumber = accountNumber;
        }

        protected async Task<int> IsHavePermissionToAccessData()
        {
            var isOwner = InternalContext.UserItemDto.IsOwner;
            var isAdmin = InternalContext.UserItemDto.IsAdmin;
            var userId = InternalContext.UserItemDto.UserId;
            // The account is loaded before the owner/admin check, so even owners and admins get
            // AlsalioNotFoundException for an unknown account number.
            var account = await InternalContext.CoreRepo.Accounts.Items
                                                .Include(x => x.Customer).ThenInclude(x => x.UserCustomers)
                                                .Include(x => x.UserAccounts)
                                                .FirstOrDefaultAsync(x => x.AccountNumber == this.AccountNumber) ??
                          throw new AlsalioNotFoundException($"The requested account {this.AccountNumber} does not exists");
            if (isOwner | isAdmin)
            {
                return account.AccountId;
            }

            // Only users who are neither owner nor admin reach this check, and they are refused
            // here even when the Path check below would have matched.
            if (account.Customer == null || account.Customer.UserCustomers.Count == 0)
            {
                throw new AlsalioArgumentException("The requested account hasn't been assigned to a customer");
            }
            
            var isHasCustomerAccess = account.Customer.UserCustomers.Any(x => x.UserId == userId);

            // A Path of "/A100/A200/" gives ["A100", "A200"]. Leading, trailing and doubled
            // slashes leave empty pieces, which are dropped.
            var pathCustomers = account.Path.Split('/').Where(x => !string.IsNullOrEmpty(x)).ToList();

            // Holds the account numbers of every account assigned directly to the user, loaded
            // into memory for the comparison below.
            var listOfAccountUserHasAccess = InternalContext.CoreRepo.UserAccounts.Items
                                                    .Where(n => n.UserId == this.InternalContext.UserItemDto.UserId)
                                                    .Include(x => x.Account)
                                                    .Select(x => x.Account.AccountNumber)
                                                    .ToList();

            // A user assigned A100 can therefore reach an account whose Path is "/A100/A200/".
            var isHasAccountAccess = pathCustomers.Any(x => listOfAccountUserHasAccess.Contains(x));

            if (isHasCustomerAccess | isHasAccountAccess)
            {
                return account.AccountId;
            }
            
            // A denial uses the same exception type as the unassigned-customer case.
            throw new AlsalioArgumentException("You do not have permission to access this account");
            
        }
    }
}
