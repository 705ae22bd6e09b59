/*
 * Answers whether the current user may see a customer or account, and which customers' accounts
 * they reach, using the accounts and customers assigned to that user. Admins and owners pass every
 * check. Account access spreads down the '/'-separated Path, so an assigned account also grants
 * every account whose Path contains its number as a segment.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using Common.Exceptions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Service.OrgServices.Base;

public abstract class AccountCustomerBaseService(InternalContext internalContext)
{
    protected readonly InternalContext _internalContext = internalContext;

    public async Task<Dictionary<int, HashSet<string>>> GetListAccountAssignToUserAsync()
    {
        // Only non-cancelled assignments are collected here; a second query then turns those IDs
        // into account numbers.
        var accounts = await _internalContext.CoreRepo.Accounts.Items.Where(n => n.UserAccounts.Any(m => m.UserId == _internalContext.UserItemDto.UserId) && n.AccountStatus != "Cancelled").Select(n => n.AccountId).ToListAsync();
        var accountNumbers = await _internalContext.CoreRepo.Accounts.Items.Where(x => accounts.Contains(x.AccountId)).Select(x => x.AccountNumber).ToListAsync();
        // Runs one query per assigned number. For assigned "A1", a Path of "A1/B2" matches by
        // prefix and "X/A1/B2" by infix, and the results are grouped by customer. The HashSet
        // drops account numbers reached through more than one assigned ancestor.
        return accountNumbers.Select(x => _internalContext.CoreRepo.Accounts.Items.Where(a => a.AccountNumber.Equals(x) || a.Path.StartsWith(x + '/') || a.Path.Contains('/' + x + '/')).Select(a => new { a.AccountNumber, a.CustomerId }).ToList())
            .SelectMany(x => x)
            .GroupBy(x => x.CustomerId)
            .ToDictionary(x => x.Key, x => x.Select(i => i.AccountNumber).ToHashSet());
    }

    public void IsUserAbleToViewCustomer(Customer customer, string customerCode)
    {
        if (customer == null)
            throw new AlsalioNotFoundException($"Could not find customer {customerCode}");

        // Owner and Admin can view everything
        if (_internalContext.UserItemDto.IsAdmin || _internalContext.UserItemDto.IsOwner) return;

        // Non-admins need a direct UserCustomers row for this customer; otherwise access is
        // denied.
        if (!_internalContext.CoreRepo.UserCustomers.Items.Where(n => n.UserId == _internalContext.UserItemDto.UserId)
                .Select(x => x.CustomerId)
                .ToHashSet()
                .Contains(customer.CustomerId))
            throw new AlsalioAccessDeniedException();
    }

    public void IsUserAbleToViewAccount(Account account, string accountNumber)
    {
        if (account == null)
            throw new AlsalioNotFoundException("Could not find account " + accountNumber);

        IsUserAbleToViewAccount(account.Path);
    }

    public void IsUserAbleToViewAccount(string accountPath)
    {
        // Owner and Admin can view everything
        if (_internalContext.UserItemDto.IsAdmin || _internalContext.UserItemDto.IsOwner) return;

        var assignedAccountNumbers = _internalContext.CoreRepo.Accounts.Items.Where(n => n.UserAccounts.Any(m => m.UserId == _internalContext.UserItemDto.UserId))
            .Select(n => n.AccountNumber)
            .ToHashSet();

        // For a path like "A1/B2/C3", being assigned to B2 is enough, because any segment that
        // matches grants access.
        if (accountPath.Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Any(assignedAccountNumbers.Contains)) return;

        throw new AlsalioAccessDeniedException();
    }
}
