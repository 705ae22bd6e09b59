/*
 * Exercises org administration end to end against a running server, using clients signed in either
 * as the admin or as freshly onboarded members. Requests go through the client service or raw
 * HTTP, and each test then checks the answers and the rows in the database. Member creates a
 * group, sends an invitation, reads the link from the mail written to the org's message folder and
 * accepts it with the token. MemberOf builds on Member by adding grants and an account link. All
 * tests share one fixture and its database, so names and addresses pass through Unique to keep
 * each test's rows apart. Screens renders admin screens whose services call the same server.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.RegularExpressions;
using BlazorDownloadFile;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Common.Enums;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.Pages.Admin.Resources;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using BraroLio.Stubs.Messaging;
using MudBlazor;
using MudBlazor.Services;

namespace BraroLio.Tests.Server;

/// <summary>
/// Onboarding and org administration as the client (Portal.Client.Service's PortalService) asks them of the real server
/// (<see cref="PortalApp"/>): invitations, users, groups, grants, resources and the org's events.
/// </summary>
public class OrgAdministrationTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// The org code that every request and direct database lookup in this class targets; the
    /// helpers that take an org are always passed this value.
    /// </summary>
    private const string Org = "demo";

    /// <summary>Portal.Client.Service's client service over the server, signed in as the e-mail (anonymous calls unsigned).</summary>
    internal static PortalService Api(PortalApp app, string email, string name) =>
        new(new HttpClientService(new Clients(app.Client(email, name), app.Portal.CreateClient())));

    /// <summary>
    /// Routes the client service's requests: the factory name "Anonymous" gets the client without a
    /// bearer token, and every other name gets the signed-in client. Unsigned calls, such as
    /// checking an invitation, therefore reach the server unauthenticated.
    /// </summary>
    private sealed class Clients(HttpClient signedIn, HttpClient anonymous) : IHttpClientFactory
    {
        /// <summary>
        /// The match is exact and case-sensitive, so a name that differs only in case falls to the
        /// signed-in client.
        /// </summary>
        public HttpClient CreateClient(string name) => name == "Anonymous" ? anonymous : signedIn;
    }

    /// <summary>The last message the messaging stand-in wrote for the org to the address.</summary>
    internal static string Mail(PortalApp app, string org, string to) =>
        new DirectoryInfo(Path.Combine(app.Portal.Services.GetRequiredService<MessageFolder>().Root, org))
            .GetFiles("*.txt").OrderBy(f => f.Name).Select(f => File.ReadAllText(f.FullName))
            .Last(text => text.Contains($"<{to}>") || text.Contains($"To: {to}"));

    /// <summary>
    /// Takes the value of the first double-quoted href attribute in the mail. When nothing matches,
    /// Groups[1].Value is an empty string rather than an exception, and callers splitting it get an
    /// empty token.
    /// </summary>
    internal static string Link(string mail) => Regex.Match(mail, "href=\"([^\"]+)\"").Groups[1].Value;

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, and the range keeps the first 20
    /// characters; "Sales" plus 15 random digits is one example. The slice never throws because the
    /// joined text is always at least 32 characters long, but a name of 20 or more characters keeps
    /// no random part.
    /// </summary>
    internal static string Unique(string name) => $"{name}{Guid.NewGuid():N}"[..20];

    /// <summary>Invites the e-mail into a new group and accepts as that e-mail: its client, user id and group.</summary>
    internal static async Task<(PortalService Api, int UserId, GroupDataDto Group)> Member(PortalApp app, string email)
    {
        // A new admin client is made on each call; the uniquely named group keeps one test's
        // memberships out of another test's checks.
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin");
        var group = await admin.Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Sales") });
        // The invitation names a single address, the User role and only the new group, so after
        // acceptance the user belongs to that group alone through this invitation.
        await admin.Org[Org].Invitation.CreateAsync(new InvitationCreateDto
        {
            EmailAddressList = [email], Role = UserRole.User, Groups = [group.GroupName],
        });
        // The member's client carries a token for the invited address, and acceptance runs under
        // that identity.
        var member = Api(app, email, "Bea New");
        // Mail returns the last matching file in file-name order, so an address invited more than
        // once yields the token from that last file. The token is the link's final path segment.
        var user = await member.AcceptInvite(Org, Link(Mail(app, Org, email)).Split('/').Last());
        return (member, user.UserId, group);
    }

    /// <summary>A member (not the org's owner or admin) given the account, in a group reading the resources: its client.</summary>
    internal static async Task<HttpClient> MemberOf(PortalApp app, string account, params string[] resources)
    {
        // A fresh address per call, so each caller gets a new user with no earlier memberships or
        // grants.
        var email = $"{Unique("mo")}@example.com";
        var (_, userId, group) = await Member(app, email);
        // Adds one Read grant per resource name to the member's own group; with no names given,
        // the group has no grants at all.
        foreach (var resource in resources)
            await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group[group.GroupId].Grants
                .CreateAsync(new GrantUpdateDto { ResourceName = resource, Permission = Permission.Read, GroupId = group.GroupId });
        // The user-account link is written directly through the repository. SingleAsync looks up
        // the account number across all orgs and throws if it is missing or appears more than
        // once.
        await app.Db(async repo =>
        {
            repo.UserAccounts.Add(new UserAccount { UserId = userId, AccountId = (await repo.Accounts.Items.SingleAsync(x => x.AccountNumber == account)).AccountId });
            return await repo.SaveChangesAsync(default);
        });
        // A new HttpClient with a new token for the same address; the server identifies the user
        // by the token's e-mail, so the display name here may differ from the one used at
        // acceptance.
        return app.Client(email, "Mo Member");
    }

    [Fact]
    public async Task InviteeOpensTheMailedLinkSignsInAndAcceptsIntoTheInvitedGroup()
    {
        var email = $"{Unique("bea")}@example.com";
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin");
        var group = await admin.Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Sales") });
        await admin.Org[Org].Invitation.CreateAsync(new InvitationCreateDto
        {
            EmailAddressList = [email], Role = UserRole.User, Groups = [group.GroupName],
        });

        // The mailed link must point at the org's invitation-accept route before its last segment
        // is taken as the token.
        var link = Link(Mail(app, Org, email));
        Assert.StartsWith("http://localhost/org/demo/invitation/accept/", link);
        var token = link.Split('/').Last();
        var invitee = Api(app, email, "Bea New");
        // The accept page checks the invitation before anyone signs in.
        Assert.True((await invitee.IsValidInvite(Org, token)).Valid);
        // Acceptance returns the new user, whose id is then used to read memberships as the admin.
        var user = await invitee.AcceptInvite(Org, token);

        var memberships = await admin.Org[Org].User[user.UserId].Memberships.ListAsync(new MembershipQueryDto());
        Assert.Equal(email, user.Email);
        Assert.Contains(memberships.Items, m => m.GroupId == group.GroupId);
        // Once accepted, the code check reports the same token as no longer valid, so a token is
        // accepted only once.
        Assert.False((await invitee.IsValidInviteCode(Org, token)).Valid);
    }

    [Fact]
    public async Task ACustomerInviteeSeesTheAccountsItWasInvitedTo()
    {
        // The customer code, account number and address are each unique, so the account list below
        // can contain only this test's account.
        var (code, number, email) = (Unique("C"), Unique("A"), $"{Unique("cara")}@example.com");
        // Inserts an active account with a new customer into the demo org directly; the invitation
        // below refers to both by their codes.
        await app.Db(async repo =>
        {
            var org = await repo.Orgs.Items.SingleAsync(x => x.OrgCode == Org);
            repo.Accounts.Add(new Account { OrgId = org.OrgId, AccountNumber = number, Path = number, Active = true, AccountStatus = "Active",
                Customer = new Customer { OrgId = org.OrgId, CustomerCode = code, Active = true } });
            return await repo.SaveChangesAsync(default);
        });
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org];
        var group = await admin.Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Customers") });
        // Without this Read grant on the account resource, the customer's account listing would
        // have nothing to authorize it.
        await admin.Group[group.GroupId].Grants.CreateAsync(new GrantUpdateDto { ResourceName = "/org/account", Permission = Permission.Read, GroupId = group.GroupId });
        // A Customer-role invitation ties the invitee to the named customer and account as well as
        // to the group.
        await admin.Invitation.CreateAsync(new InvitationCreateDto
        {
            EmailAddressList = [email], Role = UserRole.Customer, Groups = [group.GroupName], Customers = [code], Accounts = [number],
        });
        var customer = Api(app, email, "Cara Customer");
        await customer.AcceptInvite(Org, Link(Mail(app, Org, email)).Split('/').Last());

        var accounts = await customer.Org[Org].Account.ListAsync(new AccountQueryDto());

        // Other tests add accounts to the same org, so getting back exactly one number shows the
        // listing is limited to the accounts named in the invitation.
        Assert.Equal([number], accounts.Items.Select(x => x.AccountNumber));
    }

    [Fact]
    public async Task AnInvitationToTwoEmailsIsListedOnTheInvitationsScreenAsTwoPendingRows()
    {
        // Both addresses share this tag, and the screen's search on it matches only these two
        // invitations.
        var tag = Unique("inv");
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org];
        var group = await admin.Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Sales") });
        var sent = await admin.Invitation.CreateAsync(new InvitationCreateDto
        {
            EmailAddressList = [$"{tag}a@example.com", $"{tag}b@example.com"], Role = UserRole.Admin, Groups = [group.GroupName],
        });

        // The screen's query: its search box and the grid's first page, unsorted.
        var search = new List<AlsalioGridPageFilterItemViewModel> { new() { Type = "search", Values = [tag] } };
        // The grid's filter items are turned into the query DTO the screen sends, here for page 0
        // with 10 rows.
        var listed = await admin.Invitation.ListAsync(search.ToInvitationQueryDto(new TableState { Page = 0, PageSize = 10 }));
        var rows = listed.Items.Select(i => i.ToInvitationViewModel()).ToList();
        var detail = (await admin.Invitation[rows[0].Token].DataAsync()).ToInvitationDetailViewModel();

        // The response counts the second address as one additional invitation beyond the first.
        Assert.Single(sent.AdditionalInvitations);
        // The expected order puts the second address first, which holds when the server orders the
        // rows this way with no sort chosen.
        Assert.Equal([$"{tag}b@example.com", $"{tag}a@example.com"], rows.Select(r => r.Email));
        Assert.All(rows, r => Assert.Equal((InvitationStatus.Pending, UserRole.Admin), (r.Status, r.Role)));
        Assert.Equal([group.GroupName], detail.Groups);
        // The detail view's helper text for a pending invitation begins with its expiry.
        Assert.StartsWith("Expires on ", detail.StatusHelperText);
    }

    [Fact]
    public async Task InvitationToAMalformedEmailIsRefusedAndNothingIsSent()
    {
        // A raw POST is used so the status code can be checked directly; the address has no "@".
        var response = await app.Admin().PostAsJsonAsync($"api/org/{Org}/invitation",
            new InvitationCreateDto { EmailAddressList = ["not-an-email"], Role = UserRole.User, Groups = ["Sales"] });

        Assert.False(response.IsSuccessStatusCode);
        // No invitation row exists for the address, so the request was refused before anything was
        // stored.
        Assert.False(await app.Db(repo => repo.Invitations.Items.AnyAsync(x => x.Email == "not-an-email")));
    }

    [Fact]
    public async Task AMemberWithoutTheInvitationResourceCanNeitherCancelNorResendAnInvitation()
    {
        var (email, memberEmail) = ($"{Unique("ivy")}@example.com", $"{Unique("jo")}@example.com");
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org];
        var group = await admin.Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Sales") });
        await admin.Invitation.CreateAsync(new InvitationCreateDto { EmailAddressList = [email], Role = UserRole.User, Groups = [group.GroupName] });
        var token = Link(Mail(app, Org, email)).Split('/').Last();
        // The member gets a group with no grants, and so holds no right over invitations.
        await Member(app, memberEmail);
        var member = app.Client(memberEmail, "Jo Member");

        // Raw calls to the cancel and resend routes, using the token of an invitation the member
        // did not send.
        var cancelled = await member.DeleteAsync($"api/org/{Org}/invitation/{token}/cancel");
        var resent = await member.PostAsync($"api/org/{Org}/invitation/{token}/resend", null);

        Assert.False(cancelled.IsSuccessStatusCode);
        Assert.False(resent.IsSuccessStatusCode);
        var stored = await app.Db(repo => repo.Invitations.Items.SingleAsync(x => x.Email == email));
        // The stored token and rejection flag are unchanged after both refused calls.
        Assert.Equal((token, false), (stored.Token, stored.IsRejected));
    }

    [Fact]
    public async Task UsersListDetailAndAGroupMembershipAddedAndTakenAway()
    {
        var email = $"{Unique("cy")}@example.com";
        // Only the new user's id is kept; its invitation group plays no part here.
        var (_, userId, _) = await Member(app, email);
        var users = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].User;
        var support = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Support") });

        // Searching by the unique address must return exactly this one user.
        var list = await users.ListAsync(new UserQueryDto { Search = email });
        var detail = await users[userId].DataAsync();
        // The membership is created through the org-level endpoint, then listed and deleted
        // through the user's own endpoint, covering both paths.
        var added = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Membership
            .CreateAsync(new MembershipUpdateDto { GroupId = support.GroupId, UserId = userId });
        var withSupport = await users[userId].Memberships.ListAsync(new MembershipQueryDto());
        await users[userId].Memberships[added.MembershipId].DeleteAsync();
        var withoutSupport = await users[userId].Memberships.ListAsync(new MembershipQueryDto());

        Assert.Equal(userId, Assert.Single(list.Items).UserId);
        Assert.Equal(email, detail.Email);
        Assert.Contains(withSupport.Items, m => m.GroupId == support.GroupId);
        Assert.DoesNotContain(withoutSupport.Items, m => m.GroupId == support.GroupId);
    }

    [Fact]
    public async Task ARoleChangedOnTheUsersScreenKeepsTheUsersMobile()
    {
        // The member sets its own mobile number before the admin changes its role.
        var (member, userId, _) = await Member(app, $"{Unique("mb")}@example.com");
        await member.Me.UpdateMeAsync(new LoginUpdateDto { Mobile = "+61 400 000 002" });
        var users = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].User;

        // What the Organisations tab sends on a role change.
        var changed = await users[userId].UpdateAsync(new UserUpdateDto { IsActive = true, IsAdmin = true, IsOwner = false });

        // The role update sends no Mobile, yet the returned user keeps the number set earlier.
        Assert.Equal("+61 400 000 002", changed.Mobile);
    }

    /// <summary>
    /// A bunit context for the admin's screens over the server, signed in as the admin; <paramref name="more"/> adds a
    /// screen's further services before the first render.
    /// </summary>
    internal static BunitContext Screens(PortalService admin, Action<IServiceCollection>? more = null)
    {
        var ctx = new BunitContext();
        // Loose mode answers JavaScript calls that no test sets up with default values, so
        // MudBlazor components can render.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        ctx.AddAuthorization().SetAuthorized("Ada Admin");
        // Screens that ask for IService get the admin's client service, so every call they make
        // reaches the real server as the admin.
        ctx.Services.AddSingleton<IService>(admin);
        ctx.Services.AddSingleton<ClientSecurityService>();
        ctx.Services.AddSingleton<AppNotifier>();
        ctx.Services.AddSingleton<UserDataHelper>();
        ctx.Services.AddSingleton<PortalClipboardService>();
        ctx.Services.AddSingleton<IBlazorDownloadFileService, BlazorDownloadFileService>();
        // The factory runs on first resolve, sharing the context's NavigationManager and its
        // singleton security service, with a fresh memory cache for each context.
        ctx.Services.AddSingleton(sp => new AlsalioPortalService(new TenantConfig(), sp.GetRequiredService<NavigationManager>(), admin,
            new MemoryCache(new MemoryCacheOptions()), sp.GetRequiredService<ClientSecurityService>()));
        more?.Invoke(ctx.Services);
        // Rendering the popover provider first gives MudBlazor popovers a host in the context's
        // render tree.
        ctx.Render<MudPopoverProvider>();
        return ctx;
    }

    [Fact]
    public async Task AnAdminSetsAnotherUsersRoleAndGroupOnTheUsersOrganisationsTab()
    {
        var (_, userId, _) = await Member(app, $"{Unique("rog")}@example.com");
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin");
        var support = await admin.Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Support") });
        // The org's numeric id is needed to build the org and group rows the tab is given.
        var orgId = (await admin.Org[Org].DataAsync()).OrgId;
        await using var ctx = Screens(admin);
        // Sets the test navigation to the user's page before the tab renders.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Org/{Org}/Users/{userId}");
        var orgService = new OrgService(Org, await admin.Org[Org].Me.DataAsync(), ctx.Services.GetRequiredService<AlsalioPortalService>(), new ClaimsPrincipal(), new());
        // The tab takes its OrgService as a cascading value, and its OrgList and GroupList
        // describe this one user in this org.
        var cut = ctx.Render<CascadingValue<OrgService>>(p => p.Add(c => c.Value, orgService)
            .AddChildContent<BraroLio.Portal.Client.Pages.Admin.Users.UserTabs.Organisations>(o => o
                .Add(c => c.Type, BraroLio.Portal.Client.Enums.ProfileContentType.User)
                .Add(c => c.OrgList, [new LoginDataDto.LoginOrgUser { OrgId = orgId, OrgCode = Org, UserId = userId, IsActive = true, IsSelectedOrg = true }])
                .Add(c => c.GroupList, [new PortalGroupViewModel { OrgId = orgId, OrgCode = Org, GroupId = support.GroupId, GroupName = support.GroupName, UserId = userId }])));

        // Waits up to ten seconds until the group checkbox is enabled, meaning the tab has
        // finished loading.
        cut.WaitForAssertion(() => Assert.False(cut.Find(".mud-checkbox-input").HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        cut.Find(".mud-checkbox-input").Change(true);
        cut.FindAll(".mud-radio-input")[1].Click(); // "Retailer Staff Member", the Owner role

        // The tab saves without awaiting (async void handlers): read until both changes are in.
        UserDataDto user = null!;
        // Polls up to 50 times with 100 ms between reads, about five seconds in all; the delay
        // sits in the loop's increment. If neither change appears, the asserts below run against
        // the last read.
        for (var tries = 0; tries < 50; tries++, await Task.Delay(100))
        {
            user = await admin.Org[Org].User[userId].DataAsync();
            if (user.IsOwner && user.Groups.Any(g => g.GroupId == support.GroupId)) break;
        }
        Assert.True(user.IsOwner);
        // Choosing the Owner radio leaves the admin flag off.
        Assert.False(user.IsAdmin);
        Assert.Contains(user.Groups, g => g.GroupId == support.GroupId);
    }

    [Fact]
    public async Task AddingAGroupToAResourceWithNoGroupChosenIsNotShownAsSaved()
    {
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin");
        // The resource row given to the dialog; Single throws if the listing lacks the report
        // resource.
        var resource = (await admin.Org[Org].Resource.ListAsync(new ResourceQueryDto())).Items.Single(r => r.ResourceName == "/org/report");
        // The total grant count across all orgs, taken before the dialog opens, for comparison
        // afterwards.
        var grants = await app.Db(repo => repo.Grants.Items.CountAsync());
        await using var ctx = Screens(admin);
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Org/{Org}/Resources");
        var orgService = new OrgService(Org, await admin.Org[Org].Me.DataAsync(), ctx.Services.GetRequiredService<AlsalioPortalService>(), new ClaimsPrincipal(), new());
        // This screen cascades a Task of OrgService, unlike the Organisations tab, and the dialog
        // provider is its child content.
        var cut = ctx.Render<CascadingValue<Task<OrgService>>>(p => p.Add(c => c.Value, Task.FromResult(orgService)).AddChildContent<MudDialogProvider>());
        // The dialog is opened on the renderer's dispatcher through InvokeAsync.
        await cut.InvokeAsync(() => ctx.Services.GetRequiredService<IDialogService>().ShowAsync<AddGroupToResourceOverlay>(null,
            new DialogParameters { ["SelectedResource"] = resource, ["ExistingGroupIds"] = new List<int>() }));

        cut.WaitForAssertion(() => Assert.Contains("Add Group", cut.Markup));
        // Clicks "Add Group" without choosing any group or permission.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Add Group").Click();

        Assert.DoesNotContain("Saved successfully", cut.Markup);
        Assert.Contains("Select Group and Permission", cut.Markup);
        // The grant count is unchanged, so nothing reached the server.
        Assert.Equal(grants, await app.Db(repo => repo.Grants.Items.CountAsync()));
    }

    [Fact]
    public async Task ABulkAddNamingTheSameUserAndGroupTwiceIsRefusedAndAddsNoMembership()
    {
        var (_, userId, _) = await Member(app, $"{Unique("bo")}@example.com");
        var support = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Support") });
        // The same DTO instance appears twice in the bulk body.
        var twice = new MembershipUpdateDto { GroupId = support.GroupId, UserId = userId };

        var added = await app.Admin().PostAsJsonAsync($"api/org/{Org}/Membership/bulk", new[] { twice, twice });

        Assert.False(added.IsSuccessStatusCode);
        // No membership exists for the new group at all, so the whole batch was refused rather
        // than only its repeated row.
        Assert.Equal(0, await app.Db(repo => repo.Memberships.Items.CountAsync(x => x.GroupId == support.GroupId)));
    }

    [Fact]
    public async Task AGroupGrantedReadOnUsersLetsItsMembersListThemAndNoMore()
    {
        var email = $"{Unique("di")}@example.com";
        var (_, _, group) = await Member(app, email);
        var member = Api(app, email, "Di Member").Org[Org];
        // Read before any grant; the assertion expects the client service to return null for this
        // refused listing.
        var before = await member.User.ListAsync(new UserQueryDto());

        var grant = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group[group.GroupId].Grants
            .CreateAsync(new GrantUpdateDto { ResourceName = "/org/user", Permission = Permission.Read, GroupId = group.GroupId });
        var grants = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group[group.GroupId].Grants.ListAsync(new GrantQueryDto());

        Assert.Null(before);
        Assert.Contains(grants.Items, g => g.GrantId == grant.GrantId && g.ResourceName == "/org/user");
        Assert.NotNull(await member.User.ListAsync(new UserQueryDto()));
        // Read on users does not extend to creating groups, and that refused call also comes back
        // null.
        Assert.Null(await member.Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Mine") }));
    }

    [Fact]
    public async Task AGrantsAccessChangedOnTheGroupScreenReachesTheMembersPermissions()
    {
        var email = $"{Unique("fay")}@example.com";
        var (member, _, group) = await Member(app, email);
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org];
        // The grant starts at Permission.None, so the member's group holds the resource but with
        // no access.
        var grant = await admin.Group[group.GroupId].Grants
            .CreateAsync(new GrantUpdateDto { ResourceName = "/org/user", Permission = Permission.None, GroupId = group.GroupId });
        // What the client's OrgService checks: the org's active resources the member sees, and its groups' grants.
        async Task<bool> Allowed() =>
            (await member.Org[Org].Resource.ListAsync()).Items.Any(r => r.ResourceName == "/org/user")
            && new ClientSecurityService().GetSecurityInfo(await member.Org[Org].Me.DataAsync()).ValidateResource("/org/user", Permission.Read, true);
        // Both parts of the check must pass: the user resource must be listed for the member, and
        // its grants must give Read.
        var before = await Allowed();

        // The group screen's "Read only" as its form commits it.
        await admin.Grant[grant.GrantId].UpdateAsync(new GrantUpdateDto { Permission = Permission.Read });

        // With the None grant the check fails; after the update to Read it passes, and the listing
        // is no longer refused.
        Assert.False(before);
        Assert.True(await Allowed());
        Assert.NotNull(await member.Org[Org].User.ListAsync(new UserQueryDto()));
    }

    [Fact]
    public async Task AMemberGrantedTaldazaDisputesIsAllowedThemByTheNameTheMenuChecks()
    {
        var email = $"{Unique("gus")}@example.com";
        var (member, _, group) = await Member(app, email);
        await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Group[group.GroupId].Grants.CreateAsync(new GrantUpdateDto
            { ResourceName = "/org/taldaza/invoice/taldazadispute", Permission = Permission.Read, GroupId = group.GroupId });
        // One security service instance is shared by the portal service and the OrgService.
        var security = new ClientSecurityService();
        var orgService = new OrgService(Org, await member.Org[Org].Me.DataAsync(), new AlsalioPortalService(new TenantConfig(), null!,
            member, new MemoryCache(new MemoryCacheOptions()), security), new ClaimsPrincipal(), security);

        // The check uses the resource-name constant the menu uses, which must match the path
        // granted above.
        Assert.True(await orgService.AllowedAccess(ResourceName.Org.TaldazaDispute, Permission.Read));
    }

    [Fact]
    public async Task ResourcesListTheOrgResourcesTheRoutesCheck()
    {
        var resources = await Api(app, PortalApp.AdminEmail, "Ada Admin").Org[Org].Resource.ListAsync(new ResourceQueryDto());

        // The user resource must appear exactly once, under the org resource as its parent.
        var user = Assert.Single(resources.Items, r => r.ResourceName == "/org/user");
        Assert.Equal("/org", user.ParentResourceName);
        // Resources under the core path are not listed among the org's resources.
        Assert.DoesNotContain(resources.Items, r => r.ResourceName.StartsWith("/core"));
    }

    [Fact]
    public async Task AMemberWithoutTheResourceResourceCannotSwitchAnOrgResourceOff()
    {
        var email = $"{Unique("ivy")}@example.com";
        await Member(app, email);
        // The report resource's id, read directly from the database.
        var report = await app.Db(repo => repo.Resources.Items.Where(x => x.ResourceName == "/org/report").Select(x => x.ResourceId).SingleAsync());

        // A raw PUT to the resource status route asking to turn the report resource off for the
        // org.
        var switched = await app.Client(email, "Ivy Member").PutAsJsonAsync($"api/org/{Org}/Resource/status", new ResourceStatusDto { ResourceId = report, IsActive = false });

        Assert.False(switched.IsSuccessStatusCode);
        // The org's row for the resource is still active after the refused call.
        Assert.True(await app.Db(repo => repo.OrgResources.Items.AnyAsync(x => x.ResourceId == report && x.Org.OrgCode == Org && x.IsActive)));
    }

    [Fact]
    public async Task OrgEventsListTheChangesMadeInTheOrgWithTheStatusAnswered()
    {
        var admin = Api(app, PortalApp.AdminEmail, "Ada Admin");
        await admin.Org[Org].Group.CreateAsync(new GroupUpdateDto { GroupName = Unique("Audit") });
        // An address that belongs to no org posts a group; the call is refused, and its status
        // code is kept for comparing with the recorded event.
        var refused = await app.Client($"{Unique("eve")}@example.com", "Eve").PostAsJsonAsync($"api/org/{Org}/group", new GroupUpdateDto { GroupName = "x" });

        // A page size of 100 lets this test's events appear alongside events recorded by other
        // tests.
        var events = await admin.Org[Org].Event.ListAsync(new EventQueryDto { PageSize = 100 });
        // The first group event by the admin is taken; several tests create groups, so it need not
        // be the one created above.
        var created = events.Items.First(e => e.Entity == "Group" && e.LoginUser == "Ada Admin");
        var detail = await admin.Org[Org].Event[created.EventId].DataAsync();

        // The event's Type holds the HTTP status as text.
        Assert.Equal("200", detail.Type);
        Assert.Contains($"POST /api/org/{Org}/group", detail.Description);
        // The refused request is recorded at Error level, with a description ending in the status
        // code that was returned.
        Assert.Contains(events.Items, e => e.LoginUser == "Eve" && e.Level == "Error" && e.Description.EndsWith($"answered {(int)refused.StatusCode}"));
    }

    [Fact]
    public async Task AMemberWithoutTheEventResourceCannotListEveryonesEvents()
    {
        var email = $"{Unique("kay")}@example.com";
        await Member(app, email);

        // A plain GET to the event list as a member whose group has no grants.
        var listed = await app.Client(email, "Kay Member").GetAsync($"api/org/{Org}/event");

        Assert.False(listed.IsSuccessStatusCode);
    }
}
