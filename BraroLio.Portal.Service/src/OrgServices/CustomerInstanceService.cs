/*
 * Builds the account tree of one customer, as seen by the current user. A constructor sets up a
 * deferred query for the customer by id or by code, with its non-cancelled accounts loaded.
 * GetAccountByCustomerCodeAsync runs that query and checks permissions. It then picks root
 * accounts: owners and admins get every account with no parent, while other users get the accounts
 * assigned to them. Each root's subtree is rebuilt recursively from the flat account list.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service.OrgServices;

public class CustomerInstanceService : AccountCustomerBaseService, ICustomerInstance
{
    /// <summary>
    /// Deferred query: each enumeration hits the database again, and the Include drops cancelled
    /// accounts from Accounts.
    /// </summary>
    private readonly IQueryable<Customer> _customers;
    private readonly string _customerCode;

    /// <summary>
    /// Runs the query at once to learn the customer code, so First() throws if no customer has this
    /// id.
    /// </summary>
    internal CustomerInstanceService(int customerId, InternalContext internalContext) : base(
        internalContext)
    {
        _customers = _internalContext.CoreRepo.Customers.Items
            .Include(x => x.Accounts.Where(n => n.AccountStatus != "Cancelled"))
            .Where(x => x.CustomerId == customerId);

        _customerCode = _customers.First().CustomerCode;
    }

    /// <summary>
    /// Stores the code without touching the database; a missing customer only shows up when the
    /// query runs.
    /// </summary>
    internal CustomerInstanceService(string customerCode, InternalContext internalContext) : base(
        internalContext)
    {
        _customerCode = customerCode;
        _customers = _internalContext.CoreRepo.Customers.Items
            .Include(x => x.Accounts.Where(n => n.AccountStatus != "Cancelled"))
            .Where(x => x.CustomerCode == customerCode);
    }

    public Task<CustomerDataDto> DataAsync()
    {
        throw new NotSupportedException();
    }

    public Task DeleteAsync()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// ChildAccount starts empty and is filled later by GetTree. CustomerCode is passed in because
    /// Account carries only the id.
    /// </summary>
    private static CustomerAccountDto AccountCustomerSelector(
        Account x, string customerCode)
    {
        return new CustomerAccountDto
        {
            CustomerId = x.CustomerId,
            CustomerCode = customerCode,
            AccountId = x.AccountId,
            AccountNumber = x.AccountNumber,
            AccountName = x.AccountName,
            SiteCode = x.SiteCode,
            Address = x.SingleLineAddress,
            ParentAccountId = x.ParentAccountId,
            IsHasChild = x.ChildAccounts.Count != 0,
            ChildAccount = new List<CustomerAccountDto>(),
            Path = x.Path
        };
    }

    public async Task<QueryResult<CustomerAccountDto>> GetAccountByCustomerCodeAsync()
    {
        _internalContext.ValidatePermissions();

        // May be null; the permission check at the next line gets that null together with the
        // requested code.
        var customer = await _customers.FirstOrDefaultAsync();
        IsUserAbleToViewCustomer(customer, _customerCode);
        var isOwner = _internalContext.UserItemDto.IsOwner;
        var isAdmin = _internalContext.UserItemDto.IsAdmin;

        var accounts = new List<Account>();
        var result = new List<CustomerAccountDto>();
        var parents = new List<CustomerAccountDto>();

        // Privileged users see all of the customer's non-cancelled accounts, and top-level
        // accounts (null ParentAccountId) become the roots. A missing customer yields an empty
        // list.
        if (isOwner || isAdmin)
        {
            accounts = customer?.Accounts.ToList() ?? new List<Account>();
            result = accounts.Select(x => AccountCustomerSelector(x, customer?.CustomerCode ?? string.Empty)).ToList();
            parents = result.Where(x => x.ParentAccountId == null).ToList();
        }
        else
        {
            var userAccount = _internalContext.CoreRepo.UserAccounts.Items
                .Where(n => n.UserId == _internalContext.UserItemDto.UserId)
                .Select(x => x.AccountId).ToList();

            // When the customer's id is missing from the map, TryGetValue leaves accountsNumbers
            // null, and that case is denied the same way as an empty set.
            Dictionary<int, HashSet<string>>? customerAccount =
                await GetListAccountAssignToUserAsync();
            customerAccount.TryGetValue(customer!.CustomerId, out var accountsNumbers);
            if (accountsNumbers == null || accountsNumbers.Count == 0)
                throw new AlsalioAccessDeniedException();

            // Matches accounts by AccountNumber from the assignment map, not by id, and keeps them
            // within this customer.
            accounts = await _internalContext.CoreRepo.Accounts.Items.Where(x =>
                    x.CustomerId == customer.CustomerId && 
                    x.AccountStatus != "Cancelled" &&
                     accountsNumbers.Contains(x.AccountNumber))
                .ToListAsync();

            result = accounts.Select(x => AccountCustomerSelector(x, customer.CustomerCode)).ToList();

            // Keeps only the ids of fetched accounts that the user is linked to directly in
            // UserAccounts; these are the candidate roots.
            var parentIds = userAccount
                .Select(an => accounts.Where(a => a.AccountId == an))
                .SelectMany(a => a).Select(x => x.AccountId).ToList();
            
            parents = result.Where(x => parentIds.Contains(x.AccountId)).ToList();

            var rm = new List<CustomerAccountDto>();
            foreach (var parent in parents)
            {
                var otherParents = parents.Where(n => n.AccountId != parent.AccountId).ToList();
                // A parent whose Path starts with another parent's Path at a segment boundary lies
                // beneath it, so it is dropped from the roots and appears only inside that
                // ancestor's subtree. Path is assumed to hold the ancestor chain as a prefix.
                rm.AddRange(otherParents.Where(n => IsUnderPath(n.Path, parent.Path)));
            }

            // Removal waits until the loop ends, so that changing parents does not break its
            // enumeration.
            rm.ForEach(n => parents.Remove(n));
        }

        var r = parents.Select(x =>
            new CustomerAccountDto
            {
                CustomerId = x.CustomerId,
                CustomerCode = x.CustomerCode,
                AccountId = x.AccountId,
                AccountName = x.AccountName,
                AccountNumber = x.AccountNumber,
                ParentAccountId = x.ParentAccountId,
                IsHasChild = x.IsHasChild,
                Address = x.Address,
                SiteCode = x.SiteCode,
                ChildAccount = GetTree(result, x.AccountId)
            }).ToList();

        return new QueryResult<CustomerAccountDto>
        {
            Items = r
        };
    }

    /// <summary>
    /// Matches ancestors only at whole segments. "a/b/c" under "a/b" gives true because path[3] is
    /// '/'. "a/bc" under "a/b" gives false because path[3] is 'c'. Equal paths, an empty ancestor,
    /// or an ancestor ending in '/' give true.
    /// </summary>
    private static bool IsUnderPath(string path, string ancestorPath)
    {
        if (!path.StartsWith(ancestorPath)) return false;
        if (path.Length == ancestorPath.Length || ancestorPath.Length == 0) return true;
        return ancestorPath[^1] == '/' || path[ancestorPath.Length] == '/';
    }

    /// <summary>
    /// Finds children by ParentAccountId in the flat list. An account whose parent is missing from
    /// the list is never reached. Example: A(1), B(2, parent 1), C(3, parent 2) gives GetTree(list,
    /// 1) = [B with children [C]].
    /// </summary>
    private static List<CustomerAccountDto> GetTree(List<CustomerAccountDto> parents, int accountId)
    {
        var child = parents.Where(x => x.ParentAccountId == accountId).ToList();
        return child.Count == 0
            ? new List<CustomerAccountDto>()
            : child.Select(x =>
                new CustomerAccountDto
                {
                    CustomerId = x.CustomerId,
                    CustomerCode = x.CustomerCode,
                    AccountId = x.AccountId,
                    AccountNumber = x.AccountNumber,
                    AccountName = x.AccountName,
                    ParentAccountId = x.ParentAccountId,
                    IsHasChild = x.IsHasChild,
                    Address = x.Address,
                    SiteCode = x.SiteCode,
                    ChildAccount = GetTree(parents, x.AccountId)
                }).ToList();
    }

    public Task<CustomerDataDto> UpdateAsync(CustomerUpdateDto item)
    {
        throw new NotSupportedException();
    }
}
