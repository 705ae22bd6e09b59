/*
 * Serves one portal user, picked by org user name or by user id and always limited to the current
 * org, for reading, updating, deleting, activating and linking to accounts and customers. Both
 * constructors store a deferred query rather than a loaded user, so each use runs it again against
 * CoreRepo and sees the current database row. Most operations call ValidatePermissions first, load
 * the user with First or FirstOrDefault, stage changes in the repositories and finish with one
 * SaveChangesAsync. UpdateAsync builds its result by calling DataAsync.
 */
using System.Linq.Expressions;
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service;

internal class UserInstanceService : IUserInstance
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Query, not entity: it is filtered to EntityOrg.OrgId, so a user name or id from another org
    /// matches no row and the methods report not found or throw from FirstAsync.
    /// </summary>
    private readonly IQueryable<User> _users;

    internal UserInstanceService(string username, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _users = GetUsers(internalContext, x => x.OrgUserName == username);
    }

    internal UserInstanceService(int userId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _users = GetUsers(internalContext, x => x.UserId == userId);
    }

    private static IQueryable<User> GetUsers(InternalContext internalContext, Expression<Func<User, bool>> expression)
    {
        // Org and Login are included here so that methods such as UpdateAsync, DeActivateAsync and
        // ActivateAsync can read user.Login without a further load.
        return internalContext.CoreRepo.Users.Items.Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
            .Where(expression)
            .Include(x => x.Org)
            .Include(x => x.Login);
    }

    /// <summary>
    /// Each get runs the user query again and builds a new service for that user's LoginId; with no
    /// matching user, First throws.
    /// </summary>
    public ILoginInstance Login => new LoginInstanceService(_users.First().LoginId, _internalContext);
    public IMembership Memberships => new OrgServices.MembershipService(_internalContext,
        _internalContext.CoreRepo.Memberships.Items
            .Include(x => x.Group)
            .Where(x => x.UserId == _users.First().UserId)
            .AsQueryable());

    public IAudit Audits => throw new NotImplementedException();

    public INotification Notifications => throw new NotImplementedException();

    public ISubscription Subscriptions => throw new NotImplementedException();

    /// <summary>
    /// Groups are reached through the user's memberships, so a group with no membership row for
    /// this user is not listed.
    /// </summary>
    public IGroup Groups => new OrgServices.GroupService(_internalContext, _internalContext.CoreRepo.Memberships.Items
        .Include(mem => mem.Group)
        .Where(mem => mem.UserId == _users.First().UserId)
        .Select(mem => mem.Group)
        .AsQueryable());

    /// <summary>
    /// Builds the user's data view, loading the user graph in one split query and then filling
    /// Customers (and, for admins, Groups) with further queries whose result depends on both the
    /// caller's and the target user's roles.
    /// </summary>
    public async Task<UserDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();

        var users = _users.Include(x => x.Org)
            .Include(x => x.Login)
            .ThenInclude(x => x.Users)
            .ThenInclude(x => x.Org)
            .Include(x => x.Memberships)
            .ThenInclude(x => x.Group)
            .ThenInclude(x => x.Grants)
            .ThenInclude(x => x.Resource)
            .Include(n => n.UserCustomers)
            .ThenInclude(n => n.Customer)
            .Include(n => n.UserAccounts)
            .ThenInclude(n => n.Account)
            .AsSplitQuery();

        // A missing user ends here with AlsalioNotFoundException rather than a null result.
        var user = await users.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("User not found");
        
        UserDataDto dto = (UserDataDto)user;
        
        //fetch all accounts and customers grouped by customer
        var orgId = _internalContext.EntityOrg.OrgId;

        // Only an owner (org owner or Alsalio owner) looking at an owner or admin user gets the full
        // org-wide customer list; every other combination falls to the per-user branch below, even
        // for callers with more rights.
        if ((_internalContext.UserItemDto.IsOwner || _internalContext.EntityLogin.IsAlsalioOwner) &&
            (user.IsOwner || user.IsAdmin))
        {
            // Org-wide list: only active accounts whose status is not "Cancelled", kept with their
            // CustomerId so they can be matched to customers in memory below.
            var accounts = await _internalContext.CoreRepo.Accounts.Items
                .Where(n => n.OrgId == orgId && n.Active && n.AccountStatus != "Cancelled")
                .Select(n => new
                {
                    n.CustomerId,
                    AccountItemDto = new AccountItemDto
                    {
                        AccountId = n.AccountId,
                        AccountNumber = n.AccountNumber,
                        AccountName = n.AccountName,
                        SiteCode = n.SiteCode
                    }
                }).ToListAsync();
            
            var customers = await _internalContext.CoreRepo.Customers.Items.Include(x=>x.Accounts.Where(z=>z.Active))
                .Where(x => x.OrgId == orgId && x.Active)
                .Select(x => new UserDataDto.CustomerItem
                {
                    CustomerId = x.CustomerId,
                    CustomerName = x.CustomerName,
                    CustomerCode = x.CustomerCode,
                    OrgId = x.OrgId,
                    ExternalIntIdRef = x.ExternalIntIdRef,
                })
                .ToListAsync();
            
            // In-memory join, for example accounts A1 and A2 on customer C1 and A3 on C2 with
            // customers C1, C2 and C3 give C1 [A1, A2], C2 [A3] and C3 an empty list; in this
            // branch customers with no accounts stay in the result.
            customers.ForEach(n =>
            {
                n.Accounts = accounts.Where(m => m.CustomerId == n.CustomerId).Select(m=>m.AccountItemDto).ToList();
            });

            dto.Customers = customers;

            // Groups need the caller to be an owner (from the outer test) and also an admin, and
            // the target user to be an admin; the list holds every group in the org, with a null
            // Description turned into an empty string.
            if (_internalContext.UserItemDto.IsAdmin || _internalContext.EntityLogin.IsAlsalioAdmin)
            {
                //fetch groups
                if (user.IsAdmin)
                {
                    dto.Groups = await _internalContext.CoreRepo.Groups.Items
                        .Where(x => x.OrgId == orgId)
                        .Select(x => new UserDataDto.UserGroupItem
                        {
                            GroupId = x.GroupId,
                            Description = x.Description ?? String.Empty,
                            Name = x.GroupName,
                            GroupType = x.GroupTypeId
                        })
                        .ToListAsync();
                }
            }
        }
        else
        {
            // Per-user branch: only accounts linked through the user's UserAccounts are used,
            // filtered by org and by status not "Cancelled", with no check on Active.
            var accountRecords = new List<AccountRecord>();

            // IDs are sent in batches of at most 500 per query, so 1,200 linked accounts give
            // three queries of 500, 500 and 200 IDs.
            foreach (var ids in user.UserAccounts.Select(x => x.Account).ToArray().Select(x => x.AccountId).Chunk(500))
            {
                var userAccounts = await _internalContext.CoreRepo.Accounts.Items
                    .Where(n => ids.Contains(n.AccountId) && n.OrgId == orgId && n.AccountStatus != "Cancelled")
                    .Select(n => new AccountRecord(n.CustomerId, new AccountItemDto
                    {
                        AccountId = n.AccountId,
                        AccountNumber = n.AccountNumber,
                        AccountName = n.AccountName,
                        SiteCode = n.SiteCode
                    })).ToListAsync();

                if (userAccounts.Count > 0) accountRecords.AddRange(userAccounts);
            }

            dto.Customers ??= new List<UserDataDto.CustomerItem>();

            // Accounts are only attached to customers already in dto.Customers; a record whose
            // CustomerId matches none of them is dropped.
            if (accountRecords.Count > 0)
            {
                foreach (var customer in dto.Customers)
                {
                    customer.Accounts.AddRange(accountRecords
                        .Where(r => r.CustomerId == customer.CustomerId)
                        .Select(r => r.Account)
                        .ToList());
                }
            }

            // Customers left without any account are removed, so this branch returns only
            // customers the user can reach through an account.
            dto.Customers.RemoveAll(x => x.Accounts.Count == 0);
        }

        return dto;
    }

    /// <summary>
    /// Dependent rows are staged for removal before the user itself, and everything is written by
    /// the single SaveChangesAsync at the end.
    /// </summary>
    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();

        var user = await _users.FirstAsync();

        foreach (var attachment in _internalContext.CoreRepo.PortalFiles.Items
                     .Where(x => x.UserId == user.UserId)
                     .ToArray())
            _internalContext.CoreRepo.PortalFiles.Delete(attachment);

        foreach (var membership in _internalContext.CoreRepo.Memberships.Items
                     .Where(x => x.UserId == user.UserId)
                     .ToArray())
            _internalContext.CoreRepo.Memberships.Delete(membership);

        foreach (var invitation in _internalContext.CoreRepo.Invitations.Items
                     .Where(x => x.UserId == user.UserId)
                     .ToArray())
            _internalContext.CoreRepo.Invitations.Delete(invitation);

        // Invitations this user created are kept, not deleted: their creator link is cleared
        // (CreatedUserId set to its default) before the user row goes.
        foreach (var invitation in _internalContext.CoreRepo.Invitations.Items
                     .Where(x => x.CreatedUserId == user.UserId)
                     .ToArray())
        {
            invitation.CreatedUserId = default;
            invitation.CreatedUser = null;
            _internalContext.CoreRepo.Invitations.Update(invitation);
        }

        _internalContext.CoreRepo.Users.Delete(user);

        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<UserDataDto> UpdateAsync(UserUpdateDto item)
    {
        return await UpdateAsync(item, false);
    }

    /// <summary>
    /// Order of checks: the DTO validator, then the LoginId ban, then permissions unless
    /// skipValidation is true; DataAsync at the end calls ValidatePermissions itself whatever
    /// skipValidation was.
    /// </summary>
    public async Task<UserDataDto> UpdateAsync(UserUpdateDto item, bool skipValidation = false)
    {
        await new UserUpdateDtoValidator().ValidateAndThrowAsync(item);

        if (item.LoginId != null) throw new Exception("LoginId is not allowed for update user");

        if (!skipValidation)
            _internalContext.ValidatePermissions();

        var user = await _users.FirstOrDefaultAsync() ??
                   throw new AlsalioNotFoundException("User not found");

        // The new user name may equal the user's own current login name, but any other login
        // already using it is rejected.
        if (await _internalContext.CoreRepo.Logins.Items
                .AnyAsync(x => x.UserName == item.UserName && x.UserName != user.Login.UserName))
            throw new AlsalioArgumentException("Username already exist");

        item.ApplyTo(user);

        _internalContext.CoreRepo.Users.Update(user);

        await _internalContext.CoreRepo.SaveChangesAsync();


        return await DataAsync();
    }

    public async Task<LoginDataDto> DeActivateAsync()
    {
        _internalContext.ValidatePermissions();

        var user = await _users.FirstAsync();

        // Only the login status changes; User.IsActive, set by UpdateActiveStatusAsync, is left as
        // it is.
        user.Login.Status = LoginStatus.Expired;

        await _internalContext.CoreRepo.SaveChangesAsync();

        return (LoginDataDto)user.Login;
    }

    public async Task<LoginDataDto> ActivateAsync()
    {
        _internalContext.ValidatePermissions();

        var user = await _users.FirstAsync();

        user.Login.Status = LoginStatus.Active;

        await _internalContext.CoreRepo.SaveChangesAsync();

        return (LoginDataDto)user.Login;
    }

    public async Task<UserDataDto> UpdateActiveStatusAsync(bool isActive)
    {
        _internalContext.ValidatePermissions();

        var user = await _users.FirstOrDefaultAsync() ??
                   throw new AlsalioNotFoundException("User not found");
        user.IsActive = isActive;

        await _internalContext.CoreRepo.SaveChangesAsync();

        return (UserDataDto)user;
    }

    /// <summary>
    /// Links a non-admin, non-owner user to accounts by AccountNumber and to customers by
    /// CustomerCode within the current org; admins and owners are refused before anything is saved.
    /// </summary>
    public async Task CreateUserAccountsAsync(UserAssociateRecordsDto userUpdateDto)
    {
        _internalContext.ValidatePermissions();

        var user = await _users.FirstOrDefaultAsync() ??
                   throw new AlsalioNotFoundException("User not found");

        // Duplicates in the request are removed here; numbers or codes with no match in the org
        // are then skipped without error.
        var accountList = userUpdateDto.Accounts.Distinct();
        var customerList = userUpdateDto.Customers.Distinct();
        var orgId = _internalContext.EntityOrg.OrgId;

        if (!user.IsAdmin && !user.IsOwner)
        {
            var accountIds = await _internalContext.CoreRepo.Accounts.Items
                .Where(n => n.OrgId == orgId && accountList.Contains(n.AccountNumber))
                .Select(n => n.AccountId)
                .ToListAsync();

            var userExistingAccounts = await _internalContext.CoreRepo.UserAccounts.Items
                .Where(n => n.UserId == user.UserId && accountIds.Contains(n.AccountId))
                .Select(n => n.AccountId)
                .ToListAsync();

            // Except keeps only links the user lacks, for example request ["100", "100", "200"]
            // mapping to ids 7 and 9 with 7 already linked adds only 9.
            accountIds.Except(userExistingAccounts)
                .Select(n => new UserAccount { UserId = user.UserId, AccountId = n })
                .ToList().ForEach(n => _internalContext.CoreRepo.UserAccounts.Add(n));

            var customerIds = await _internalContext.CoreRepo.Customers.Items
                .Where(n => n.OrgId == orgId && customerList.Contains(n.CustomerCode))
                .Select(n => n.CustomerId)
                .ToListAsync();

            var userExistingCustomers = await _internalContext.CoreRepo.UserCustomers.Items
                .Where(n => n.UserId == user.UserId && customerIds.Contains(n.CustomerId))
                .Select(n => n.CustomerId)
                .ToListAsync();

            customerIds.Except(userExistingCustomers)
                .Select(n => new UserCustomer { CustomerId = n, UserId = user.UserId })
                .ToList().ForEach(n => _internalContext.CoreRepo.UserCustomers.Add(n));
        }
        else
        {
            throw new AlsalioBadRequestException("Admin and owners already have access to accounts and customers");
        }

        // Reached only from the non-admin branch, so all added UserAccount and UserCustomer rows
        // are saved together.
        await _internalContext.CoreRepo.SaveChangesAsync();
    }
}
