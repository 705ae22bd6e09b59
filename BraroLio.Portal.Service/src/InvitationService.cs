/*
 * Manages invitations for the context's current organisation. It creates them after role,
 * permission and reference checks, lists them with filtering, sorting and paging, and accepts or
 * rejects them by token. Every query and write goes through the shared InternalContext, which
 * supplies the organisation, login, current user, settings and repository. CreateAsync runs all of
 * its validation before it saves anything, then saves and emails one invitation per distinct
 * address. AcceptAsync first runs the read-only checks in IsValidInvite, then creates or
 * reactivates the user, replaces its group and customer links, and refreshes the context's user so
 * later calls see it.
 */
using System.Text.Json;
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service;

internal class InvitationService : IInvitation
{
	private readonly InternalContext _internalContext;
	/// <summary>
	/// Shared base query for listing, rejecting and the pending-invite check. Because of
	/// AsNoTracking, RejectAsync hands its entity to the repository's Update before saving instead
	/// of relying on change tracking.
	/// </summary>
	private readonly IQueryable<Invitation> _invitationList;

	internal InvitationService(InternalContext internalContext)
	{
		_internalContext = internalContext;
		// The lambda reads _internalContext.EntityOrg.OrgId each time a query built on this field
		// runs, so the context's organisation must be set before any call.
		_invitationList = _internalContext.CoreRepo.Invitations.Items.AsNoTracking()
			.Where(x=>x.OrgId == _internalContext.EntityOrg.OrgId);
	}

	/// <summary>
	/// Each indexer access builds a new instance service and nothing is cached, so CreateAsync's
	/// per-result lookup creates one instance per invitation.
	/// </summary>
	public IInvitationInstance this[string name] => new InvitationInstanceService(name, _internalContext);

	public IInvitationInstance this[int id] => new InvitationInstanceService(id, _internalContext);

	public async Task<InvitationDataDto> CreateAsync(InvitationCreateDto item)
	{
		var org = _internalContext.EntityOrg;
		var login = _internalContext.EntityLogin;
		String orgCode = org.OrgCode;
		var orgId = org.OrgId;

		var userId = _internalContext.UserItemDto.UserId;

		// Role checks run before any validation or database access. An Admin invitation is refused
		// unless either the login's IsAlsalioAdmin flag or the user's IsAdmin flag is set.
		if(!_internalContext.EntityLogin.IsAlsalioAdmin && !_internalContext.UserItemDto.IsAdmin && item.Role == UserRole.Admin)
		{
			throw new AlsalioForbiddenException("Only Admin can create Admin invitation");
		}

		if (!_internalContext.IsUserAdminOrOwner && item.Role == UserRole.Owner)
		{
			throw new AlsalioForbiddenException("Only Admin or Owner can create Owner invitation");
		}

		// A caller flagged IsUserRole is refused both elevated roles, even if the two checks above
		// passed.
		if (_internalContext.IsUserRole && (item.Role == UserRole.Admin || item.Role == UserRole.Owner))
		{
			throw new AlsalioForbiddenException("Only Admin or Owner can create Admin or Owner invitation");
		}

		// Deduplication runs before validation, so a repeated address yields one invitation and
		// repeated codes appear only once in error messages and in the comma-joined columns.
		item.Groups = item.Groups.GetDistinctList();
		item.Customers = item.Customers.GetDistinctList();
		item.Accounts = item.Accounts.GetDistinctList();
		item.EmailAddressList = item.EmailAddressList.GetDistinctList();

		_internalContext.ValidatePermissions();

		await new InvitationCreateValidator().ValidateAndThrowAsync(item);

		// Each check throws on its first failure, so nothing is written unless all of them pass.
		// Customers are checked before accounts because the account check needs the customer IDs
		// resolved here.
		await ValidateEmail(item, orgId);

		await ValidateEmailInvite(item, orgId);

		await ValidateGroups(item, orgId, userId);

		var customerIds=await ValidateCustomers(item, orgId);

		await ValidateAccounts(item,customerIds, orgId);

		var entities = new List<Invitation>();

		string baseUrl = _internalContext.GetService<Resolvers.IHostResolver>().GetBaseUrl();

		foreach (var email in item.EmailAddressList)
		{
			// Each address gets its own token and therefore its own link.
			string token = General.GenerateRandomString(_internalContext.Settings.Invitation.TokenLength);
			// Group, customer and account codes are stored comma-joined: groups Sales and Ops
			// become "Sales,Ops", and ApplyInvite splits them back. ReadOnly is forced to false
			// for Admin, so Admin with ReadOnly true is stored as false.
			var entity = new Invitation
			{
				OrgId = orgId,
				AcceptedUtc = null,
				Accounts = String.Join(",", item.Accounts.ToArray()),
				Customers = String.Join(",", item.Customers.ToArray()),
				CreatedUser = null,
				CreatedUserId = null,
				CreatedUtc = DateTime.UtcNow,
				Email = email,
				ExpiresUtc = DateTime.UtcNow.AddDays(_internalContext.Settings.Invitation.ExpiresDays),
				Groups = String.Join(",", item.Groups.ToArray()),
				InvitationId = 0,
				IsAccepted = false, // Dont auto accept Admin. The front-end will still need to will logged in and call the post with the link
				IsRejected = false,
				Link = General.MakeInvitationLink(baseUrl, _internalContext.EntityOrg.OrgCode, token),
				ReadOnly = (item.Role != UserRole.Admin) && item.ReadOnly, // Admin cannot be read-only
				Role = item.Role,
				Token = token,
				DefaultHome = item.DefaultHome,
				UserId = userId,
			};
			entities.Add(entity);
			_internalContext.CoreRepo.Invitations.Add(entity);
			// Saving inside the loop gives each entity its generated InvitationId before the email
			// is sent and before the lookup below, and commits each invitation in its own save.
			await _internalContext.CoreRepo.SaveChangesAsync();
			await entity.SendInvitationEmail(_internalContext, login, org, orgCode, email);
		}

		List<Model.Interface.InvitationDataDto> results=new List<InvitationDataDto>();
		foreach (var result in entities)
		{
			// Each saved invitation is reread through the instance service, so the results have
			// the same shape as a single fetch.
			results.Add(await this[result.InvitationId].DataAsync());
		}

		var first = results.First();
		// The first invitation is returned and carries the rest. For three addresses it carries
		// the other two; for one address it carries an empty array.
		first.AdditionalInvitations = results.Count == 1 ? Array.Empty<Model.Interface.InvitationDataDto>() : results.Skip(1).ToArray();
		return first;
	}

	/// <summary>
	/// Returns the IDs of the matched customers. If any submitted code is not found in the org it
	/// throws: with A and B submitted and only A existing, the message is "Invalid customers B".
	/// </summary>
	private async Task<int[]> ValidateCustomers (InvitationCreateDto item, int orgId)
	{
		var customers = await _internalContext.CoreRepo.Customers.Items.AsNoTracking()
			.Where(x => x.OrgId == orgId && item.Customers.Contains(x.CustomerCode))
			.Select(x => new { x.CustomerCode, x.CustomerId }).ToListAsync();
		var invalids = item.Customers.Except(customers.Select(x => x.CustomerCode)).ToList();
		if (invalids.Count != 0)
		{
			throw new AlsalioArgumentException("Invalid customers "+string.Join(", ",invalids));
		}
		return customers.Select(x=>x.CustomerId).ToArray();
	}

	private async Task ValidateAccounts(InvitationCreateDto item, int[] customerIds, int orgId)
	{
		var accounts = await _internalContext.CoreRepo.Accounts.Items.AsNoTracking()
			.Where(x => x.OrgId == orgId && item.Accounts.Contains(x.AccountNumber))
			.Select(x => new { x.AccountNumber, x.CustomerId }).ToListAsync();
		var invalids = item.Accounts.Except(accounts.Select(x => x.AccountNumber)).ToList();
		if (invalids.Count != 0)
		{
			throw new AlsalioArgumentException("Invalid accounts " + string.Join(", ", invalids));
		}
		// Account cannot be without a customer and the customer mapping of account cannot be invalid
		var accountMappingErrors = accounts.Where(x => !customerIds.Contains(x.CustomerId)).Select(x=>x.AccountNumber).ToArray();
		if (accountMappingErrors.Any())
		{
			throw new AlsalioArgumentException("Invalid customer for account " + string.Join(", ", accountMappingErrors));
		}

	}

	/// <summary>
	/// Any user in this org whose login email matches an address blocks the invitation. Active
	/// users are checked first, and inactive users get a different message.
	/// </summary>
	private async Task ValidateEmail(InvitationCreateDto item, int orgId)
	{
		var users = await _internalContext.CoreRepo.Users.Items
			.AsNoTracking()
			.Where(n => item.EmailAddressList.Contains(n.Login.Email) && n.Org.OrgId==orgId)
			.Include(n=>n.Login).ToListAsync();
		var existingUsers = users.Where(n=>n.IsActive);
		if(existingUsers.Any()) 
		{
			throw new ArgumentException("The following email addresses are already registered: " + string.Join(',',existingUsers.Select(x=>x.Login.Email).Distinct()));
		}

		var disabledUsers = users.Where(n => !n.IsActive);
		if (disabledUsers.Any())
		{
			throw new ArgumentException("The following email addresses are already registered but the organisation has been disabled. Please contact Contoso administrator: " + string.Join(',', disabledUsers.Select(x => x.Login.Email).Distinct()));
		}
	}

	/// <summary>
	/// Only pending invitations block: not accepted, not rejected and not yet expired. An expired
	/// or answered invitation for the same address allows a new one.
	/// </summary>
	private async Task ValidateEmailInvite(InvitationCreateDto item, int orgId)
	{
		var invitations = await _invitationList.Where(x =>
				item.EmailAddressList.Contains(x.Email) &&
				x.Org.OrgId == orgId && !x.IsAccepted && !x.IsRejected && x.ExpiresUtc > DateTime.UtcNow)
			.ToListAsync();
		if (invitations.Any())
		{
			throw new ArgumentException("The following email addresses are already associated with a pending invitation: " + string.Join(',', invitations.Select(x=>x.Email).Distinct()));
		}
	}

	/// <summary>
	/// Unknown group names throw. A requester whose IsAdmin flag is not set must also belong to
	/// every requested group.
	/// </summary>
	private async Task ValidateGroups(InvitationCreateDto item, int orgId, int userId)
	{
		var listGroup = await _internalContext.CoreRepo.Groups.Items
			.Where(n => item.Groups.Contains(n.GroupName) && n.OrgId == orgId)
			.Include(x => x.Memberships).Select(n => new {n.GroupName, n.Memberships}).ToListAsync();

		var groupInput = listGroup.Select(n => n.GroupName);
		var invalids = item.Groups.Except(groupInput).ToList();
		if (invalids.Count != 0)
		{
			throw new AlsalioArgumentException("Invalid group " + string.Join(", ", invalids));
		}

		if (!_internalContext.UserItemDto.IsAdmin)
		{
			// validate requester is a member of the groups being requested
			var invalidGroup = listGroup.Where(n => n.Memberships.All(m => m.UserId != userId)).ToList();
			if (invalidGroup.Count != 0)
			{
				throw new ArgumentException("You are not a member of " + String.Join(", ", invalidGroup.Select(n => n.GroupName)) + " and this cannot invite another user to join ");
			}
		}
	}

	public MetaData Info()
	{
		return new MetaData
		{
			EntityName = "Invitation",
			FileFormats = new[] { "csv" },
		};
	}

	/// <summary>
	/// A null request is replaced with defaults. The download validator is used when the request is
	/// flagged as a download, and the query validator otherwise.
	/// </summary>
	public async Task<QueryResult<InvitationItemDto>> ListAsync(InvitationQueryDto? queryRequest)
	{
		queryRequest ??= new InvitationQueryDto();
		var result = new QueryResult<InvitationItemDto>()
		{
			PageSize = queryRequest.PageSize,
			PageNum = queryRequest.PageNum,
		};

		_internalContext.ValidatePermissions();

		if (queryRequest.IsDownLoad())
		{
			await new InvitationDownLoadQueryValidator().ValidateAndThrowAsync(queryRequest);
		}
		else
		{
			await new InvitationQueryRequestValidator().ValidateAndThrowAsync(queryRequest);
		}

		var query = InvitationItemDto.Select(_invitationList);

		// CreateAsync stores the creating user in UserId, so a user who is neither admin nor owner
		// sees only the invitations they sent.
		if(_internalContext.UserItemDto is { IsAdmin: false, IsOwner: false })
		{
			query = query.Where(n => n.UserId == _internalContext.UserItemDto.UserId);
		}

		var filtered = ApplyFilter(query, queryRequest);

		// Counting runs on the filtered query before sorting and paging. With both CountOnly and
		// NoCount set, the result has neither a count nor items.
		if (!queryRequest.NoCount) result.TotalCount = await filtered.CountAsync();
		if (queryRequest.CountOnly) return result;

		IQueryable<InvitationItemDto> q = ApplySorting(queryRequest, filtered)
				.Skip(result.Skip())
				.Take(result.Take())
			;

		result.Items = await q.ToListAsync();
		return result;
	}

	/// <summary>
	/// An empty OrderBy sorts by InvitationId. Any OrderBy containing "Status" uses a fixed
	/// multi-key order, and "DESC" anywhere in it selects the second variant. Booleans sort false
	/// before true.
	/// </summary>
	private static IOrderedQueryable<InvitationItemDto> ApplySorting(InvitationQueryDto queryRequest, IQueryable<InvitationItemDto> filtered)
	{
		IOrderedQueryable<InvitationItemDto>? orderBy = null;
		if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
		{
			orderBy = filtered.OrderBy(x => x.InvitationId);
		}
		else if (queryRequest.OrderBy.Contains("Status"))
		{
			if (queryRequest.OrderBy.Contains("DESC"))
			{
				// Not-accepted invitations come first; within each group, unexpired ones come
				// before expired ones.
				orderBy = filtered
					.OrderBy(x => x.IsAccepted)
					.ThenBy(x => x.ExpiresUtc < DateTime.UtcNow)
					.ThenBy(x => x.ExpiresUtc > DateTime.UtcNow);
			}
			else
			{
				// Expired invitations come first, since ExpiresUtc > now is false for them. Within
				// each group, accepted invitations come before unaccepted ones.
				orderBy = filtered
					.OrderBy(x => x.ExpiresUtc > DateTime.UtcNow)
					.ThenBy(x => x.ExpiresUtc < DateTime.UtcNow)
					.ThenByDescending(x => x.IsAccepted);

			}
		}
		else
		{
			// Any other text is parsed by System.Linq.Dynamic.Core as an ordering expression, such
			// as "Email desc".
			orderBy = filtered.OrderBy(queryRequest.OrderBy);
		}
		return orderBy;
	}

	public Task<QueryResult<InvitationItemDto>> ListAsync()
	{
		return ListAsync(new InvitationQueryDto());
	}


	/// <summary>
	/// Returns the user that ApplyInvite stored in the context.
	/// </summary>
	public async Task<UserDataDto> AcceptAsync(string token)
	{
		await ApplyInvite(token);
		var userService = new UserInstanceService(_internalContext.UserItemDto.UserId, _internalContext);
		return await userService.DataAsync();
	}

	private async Task<bool> ApplyInvite(string token)
	{
		var org = _internalContext.EntityOrg;
		var login = _internalContext.EntityLogin;
		// Gives specific messages for an invalid, accepted, rejected or expired token in this org.
		// Its return value is discarded.
		await IsValidInvite(token); // Pre-validate the invite to give more diligent error messages
		var invite = await _internalContext.CoreRepo.Invitations.Items.Where(x => x.Token == token).FirstOrDefaultAsync();
		if (invite == null)
		{
			throw new AlsalioInvalidReferenceException("Invalid token: " + token);
		}
		// Groups are parsed with AsUniqueListNoSpace, while accounts and customers go to
		// AsUniqueList with the characters shown. CreateAsync writes all three with commas.
		var groupList = invite.Groups.AsUniqueListNoSpace();
		var accountList = invite.Accounts.AsUniqueList(",;| ");
		var customerList = invite.Customers.AsUniqueList(" ,;|");
		User? user = await _internalContext.CoreRepo.Users.Items.IgnoreAutoIncludes().Where(user => user.LoginId == login.LoginId && user.OrgId == org.OrgId)
			.FirstOrDefaultAsync();
		// A login new to this org gets a new active user. The Admin role sets both IsAdmin and
		// IsOwner, Owner sets only IsOwner, and other roles set neither.
		if (user == null)
		{
			user = new User
			{
				OrgId = org.OrgId,
				LoginId = login.LoginId,
				IsAdmin = invite.Role == UserRole.Admin,
				IsOwner = invite.Role == UserRole.Admin || invite.Role == UserRole.Owner,
				OrgUserName = login.UserName,
				OrgUserId = login.UserIdentifier,
				IsActive = true,
			};
			_internalContext.CoreRepo.Users.Add(user);
		}
		else
		{
			// An existing user loses all of its group memberships and its customer links in this
			// org and is reactivated, so the invitation's groups and customers replace what it
			// had.
			var memberships =
				await _internalContext.CoreRepo.Memberships.Items.Where(n => n.UserId == user.UserId).ToListAsync();
			var userCustomers = await _internalContext.CoreRepo.UserCustomers.Items.Where(n =>
					n.UserId == user.UserId && n.Customer.OrgId == org.OrgId)
				.ToListAsync();
			memberships.ForEach(n => _internalContext.CoreRepo.Memberships.Delete(n));
			userCustomers.ForEach(n => _internalContext.CoreRepo.UserCustomers.Delete(n));
			user.IsActive = true;
		}

		login.Status = LoginStatus.Accepted;
		login.DefaultHome = invite.DefaultHome;
		_internalContext.CoreRepo.Logins.Update(login);
		// This save runs before links are added so that a new user has its generated UserId, which
		// the memberships and links below use.
		await _internalContext.CoreRepo.SaveChangesAsync();
		// Add membership
		foreach (var group in groupList)
		{
			var groupEntity =
				await _internalContext.CoreRepo.Groups.Items.FirstOrDefaultAsync(x =>
					x.OrgId==org.OrgId && x.GroupName==group);
			// Group names that no longer exist in the org are skipped without error.
			if (groupEntity != null)
			{
				_internalContext.CoreRepo.Memberships.Add(new Membership()
				{
					GroupId = groupEntity.GroupId,
					UserId = user.UserId,
					OrgId = org.OrgId,
				});
			}
		}

		// Only the User and Customer roles receive account and customer links. The "/org/account"
		// resource is added if missing and is saved by the final SaveChangesAsync.
		if (invite.Role == UserRole.User || invite.Role == UserRole.Customer)
		{
			var resource = await _internalContext.CoreRepo.Resources.Items 
				.FirstOrDefaultAsync(x=>x.ResourceName == "/org/account");
			if (resource == null)
			{
				resource = new Resource() { ResourceName = "/org/account" };
				_internalContext.CoreRepo.Resources.Add(resource);
			}
			// Codes are resolved within this org, and codes that no longer match are dropped.
			var invitedAccountIds = await _internalContext.CoreRepo.Accounts.Items.Where(n=> n.OrgId == org.OrgId && accountList.Contains(n.AccountNumber)).Select(n=>n.AccountId).ToListAsync();
			invitedAccountIds.Select(n => new UserAccount { UserId = user.UserId, AccountId = n })
				.ToList().ForEach(n => _internalContext.CoreRepo.UserAccounts.Add(n));
			var invitedCustomerIds = await _internalContext.CoreRepo.Customers.Items.Where(n=> n.OrgId == org.OrgId && customerList.Contains(n.CustomerCode)).Select(n=>n.CustomerId).ToListAsync();
			invitedCustomerIds.Select(n => new UserCustomer { CustomerId = n, UserId = user.UserId })
				.ToList().ForEach(n => _internalContext.CoreRepo.UserCustomers.Add(n));
		}

		invite.AcceptedUtc = DateTime.UtcNow;
		invite.IsAccepted = true;
		// CreatedUserId records the accepting user. This save commits the memberships, links,
		// resource and invitation together.
		invite.CreatedUserId = user.UserId;
		_internalContext.CoreRepo.Invitations.Update(invite);
		await _internalContext.CoreRepo.SaveChangesAsync();
		// The context's user is refreshed so that AcceptAsync and later permission checks see the
		// joined user.
		_internalContext.UserItemDto = 
			await UserItemDto.Select(_internalContext.CoreRepo.Users.Items)
				.Where(n => n.UserId == user.UserId).FirstAsync();
		return true;
	}
	/// <summary>
	/// The checks run in order and the first failure wins. Expiry uses &lt;, so an invitation
	/// expiring at exactly the current instant still passes.
	/// </summary>
	private async Task<InvitationDataDto> IsValidInvite(string token)
	{
		var org = _internalContext.EntityOrg;
		var login = _internalContext.EntityLogin;
		var invite = await _internalContext.CoreRepo.Invitations.Items.Where(x => x.OrgId == org.OrgId && x.Token == token).FirstOrDefaultAsync();
		if (invite == null)
		{
			throw new ArgumentException("Invalid token", nameof(token));
		}
		if (invite.IsAccepted)
		{
			throw new ArgumentException("Token already accepted", nameof(token));
		}
		if (invite.IsRejected)
		{
			throw new ArgumentException("Token has been rejected", nameof(token));
		}
		if (invite.ExpiresUtc < DateTime.UtcNow)
		{
			throw new ArgumentException("Token Expired", nameof(token));
		}
		return (InvitationDataDto)invite;
	}

	public async Task RejectAsync(string token)
	{
		var org = _internalContext.EntityOrg;
		var login = _internalContext.EntityLogin;
		// Runs the same checks as IsValidInvite, but on the org-scoped base query.
		var entity = await _invitationList.FirstOrDefaultAsync(x => x.Token == token)
			?? throw new ArgumentException("Invalid token", nameof(token));
		if (entity.IsAccepted)
		{
			throw new ArgumentException("Token already accepted", nameof(token));
		}
		if (entity.IsRejected)
		{
			throw new ArgumentException("Token has been rejected", nameof(token));
		}
		if (entity.ExpiresUtc < DateTime.UtcNow)
		{
			throw new ArgumentException("Token Expired", nameof(token));
		}

		// Rejection is refused when the current login already has a user in this organisation.
		if (await _internalContext.CoreRepo.Users.Items.AnyAsync(x => x.LoginId == login.LoginId && x.OrgId == org.OrgId))
		{
			throw new ArgumentException("The invite is not for this login", nameof(token));
		}
		// AcceptedUtc holds the rejection time, and IsRejected marks the outcome.
		entity.AcceptedUtc = DateTime.UtcNow;
		entity.IsRejected = true;
		_internalContext.CoreRepo.Invitations.Update(entity);
		await _internalContext.CoreRepo.SaveChangesAsync();
	}


	/// <summary>
	/// Export entry point. A null, blank or JSON "null" parameter string becomes a default query,
	/// and SetDownload makes ListAsync use the download validator and the same role and org
	/// filters.
	/// </summary>
	internal static async Task<List<InvitationItemDto>> ProcessDownLoad(FileRequestItem fileRequestItem, InternalContext internalContext)
	{
		var service = new InvitationService(internalContext);

		var jsonQuery = fileRequestItem.FileRequestParametersJson??String.Empty;
		var queryRequest =string.IsNullOrWhiteSpace(jsonQuery)? new InvitationQueryDto() :
			JsonSerializer.Deserialize<InvitationQueryDto>(jsonQuery) ?? new InvitationQueryDto();
		queryRequest.SetDownload();
		var result = await service.ListAsync(queryRequest);
		return result.Items;
	}

	/// <summary>
	/// Keeps invitations of the context's org whose expiry is later than three months ago: one that
	/// expired two months ago stays, one that expired four months ago is dropped.
	/// </summary>
	private IQueryable<InvitationItemDto> ApplyFilter(IQueryable<InvitationItemDto> source, InvitationQueryDto query)
	{
		var result = source;
		result= result.Where(x => 
			x.OrgId == _internalContext.EntityOrg.OrgId &&
			x.ExpiresUtc > DateTime.UtcNow.AddMonths(-3)); // Only invites not expired for more than three months

		if (!string.IsNullOrWhiteSpace(query.Search))
		{
			// Search is a substring match on the email.
			result = result.Where(x => x.Email.Contains(query.Search));
		}
		if (!string.IsNullOrWhiteSpace(query.Where))
		{
			// The Where text is parsed by System.Linq.Dynamic.Core as a predicate over
			// InvitationItemDto.
			result = result.Where(query.Where);
		}
		return result;
	}

	public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
	public Task<PortalFileDataDto> DownLoadAsync(InvitationQueryDto query) => throw new NotImplementedException();
	public Task<PortalFileDataDto> DownLoadAsync(InvitationQueryDto query, string? format) => throw new NotImplementedException();
}
