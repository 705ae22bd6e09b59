/*
 * Reads, updates and deletes one user-account link, chosen by its id, through the core repository.
 * The constructor builds a deferred query filtered to that id, which also loads the linked user,
 * account and user login. Each public method checks permissions, then runs that query with
 * FirstOrDefaultAsync. Updating moves the link to the account found by number, adds a
 * user-customer row if the user lacks one for that account's customer, saves once, then reloads
 * through DataAsync.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using Common.Exceptions;
using Common.Interface;
using FluentValidation;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices;

internal class UserAccountInstanceService : IUserAccountInstance, IEntityInstance<UserAccountDataDto, UserAccountUpdateDto>
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Declared nullable, but the constructor always assigns it; each method still treats null the
    /// same as a missing row.
    /// </summary>
    private readonly IQueryable<UserAccount>? _userAccounts;

    internal UserAccountInstanceService(int userAccountId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _userAccounts = GetUserAccounts(internalContext,
            x => x.UserrAccountId == userAccountId);

    }

    /// <summary>
    /// Returns a query that has not run yet, so each method that enumerates it reads the current
    /// row together with its user, account and the user's login.
    /// </summary>
    private IQueryable<UserAccount> GetUserAccounts(InternalContext internalContext, Expression<Func<UserAccount, bool>> expression)
    {
        return internalContext.CoreRepo.UserAccounts.Items
            .Where(expression)
            .Include(x => x.User)
            .Include(x => x.Account)
            .Include(x => x.User.Login);
    }

    public async Task<UserAccountDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();
        UserAccount? item = _userAccounts == null ? null : await _userAccounts.FirstOrDefaultAsync();  
        
        // A missing row gives an empty DTO rather than null or an exception.
        return item != null ? (UserAccountDataDto)item : new UserAccountDataDto();
    }

   
    /// <summary>
    /// Deleting an id that has no row does nothing and does not save.
    /// </summary>
    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();
        UserAccount? item = _userAccounts == null ? null : await _userAccounts.FirstOrDefaultAsync();
        if (item != null)
        {
            _internalContext.CoreRepo.UserAccounts.Delete(item);
            await _internalContext.CoreRepo.SaveChangesAsync();
        }
    }

    public async Task<UserAccountDataDto> UpdateAsync(UserAccountUpdateDto item)
    {
        _internalContext.ValidatePermissions();
        var validator = new UserAccountUpdateDtoValidator();
        // Validation runs before any lookup, so invalid input throws without touching the store.
        await validator.ValidateAndThrowAsync(item);
        UserAccount? userAccount = _userAccounts == null ? null : await _userAccounts.FirstOrDefaultAsync();
        if (userAccount != null)
        {
            // An unknown account number throws before the link is changed.
            var account = await _internalContext.CoreRepo.Accounts.Items.FirstOrDefaultAsync(x => x.AccountNumber == item.AccountNumber)
                ?? throw new AlsalioNotFoundException("Account not found");

            var userCustomer = await _internalContext.CoreRepo
                .UserCustomers.Items.FirstOrDefaultAsync(x => x.CustomerId == account.CustomerId && x.UserId == userAccount.UserId);

            userAccount.AccountId = account.AccountId;
            _internalContext.CoreRepo.UserAccounts.Update(userAccount);

            // Example: moving user 7 to an account of customer 3 adds the pair (7, 3) only when
            // that pair is absent; an existing pair is left as it is.
            if (userCustomer == null)
            {
                var newUserCustomer = new UserCustomer
                {
                    UserId = userAccount.UserId,
                    CustomerId = account.CustomerId
                };

                _internalContext.CoreRepo.UserCustomers.Add(newUserCustomer);
            }

            // One save commits both the moved link and any new user-customer row.
            await  _internalContext.CoreRepo.SaveChangesAsync();

            return await DataAsync();
        }

        // A missing row returns an empty DTO and nothing is changed.
        return new UserAccountDataDto();
    }
}
