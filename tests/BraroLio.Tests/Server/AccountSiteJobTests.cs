/*
 * Runs the server's account, site, usage, label, note, document and dashboard endpoints end to end
 * over the shared PortalApp fixture. Each test seeds its own customer and accounts with
 * AccountsAsync under a random key, so tests sharing the database do not see each other's rows.
 * The seeding writes both the portal's tables and the billing store on the same connection string.
 * Requests go either as raw JSON calls on the admin's HttpClient or through the client service
 * chain from Portal(). Results are checked in the answers or read back from the billing store. The
 * off-peak chart test needs no server and feeds a frame straight to the chart helpers.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Plotly.Blazor;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.Pages.Usage;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;
using BraroLio.Stubs.BillingSystem;

namespace BraroLio.Tests.Server;

/// <summary>
/// The accounts, sites, usage, labels, notes and home-dashboard jobs through the server, over rows the
/// billing system's replication writes (the portal's tables), its own store (the stand-in's schema
/// "billing") and the market's trading prices.
/// </summary>
public class AccountSiteJobTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// Returns the one given client for every name, so the client services reach the test server
    /// with the admin's sign-in.
    /// </summary>
    private sealed class OneClient(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    /// <summary>Portal.Client.Service's client services over the server, signed in as the admin.</summary>
    private IService Portal() => new PortalService(new HttpClientService(new OneClient(app.Admin())));

    /// <summary>
    /// Today is read once, so seeded reads and later queries agree on the same "yesterday".
    /// </summary>
    private static readonly DateTime Today = DateTime.Today;

    /// <summary>
    /// A customer with a parent account and two site accounts, in the portal's copy and in the
    /// billing system's store, each site with a day of half-hourly reads (1 kWh each) yesterday.
    /// </summary>
    private async Task<(string parent, string first, string second)> AccountsAsync()
    {
        // The eight-digit key keeps customer codes, account numbers and site codes apart from
        // other tests' rows.
        var key = Random.Shared.Next(10_000_000, 99_999_999);
        // Account numbers with letters: label members are kept lower-cased.
        var (parent, first, second) = ($"P{key}", $"A{key}", $"B{key}");
        // The delegate has to return a value, which is why it ends with return 0.
        await app.Db(async repo =>
        {
            var org = await repo.Orgs.Items.SingleAsync(x => x.OrgCode == "demo");
            var customer = new Customer { OrgId = org.OrgId, CustomerCode = $"C{key}", CustomerName = $"Customer {key}", Active = true };
            repo.Customers.Add(customer);
            // The customer is saved first so that its generated CustomerId is set before the
            // accounts use it.
            await repo.SaveChangesAsync();
            // A child account's path is "parent/child" and its site code is "S" plus its number.
            // The parent has no site. The start and end dates put every account active today.
            Account Make(string number, Account? up, decimal balance) => new()
            {
                OrgId = org.OrgId, CustomerId = customer.CustomerId, AccountNumber = number, AccountName = $"Name {number}",
                Active = true, AccountStatus = "Active", AccountBalance = balance, ParentAccount = up,
                Path = up is null ? number : $"{up.AccountNumber}/{number}", SiteCode = up is null ? null : $"S{number}",
                ActualStartDate = Today.AddYears(-1), ActualEndDate = Today.AddYears(5),
            };
            var top = Make(parent, null, 0);
            // The parent has a balance of 0, and the two sites have 412.5 and 88.2.
            var accounts = new[] { top, Make(first, top, 412.5m), Make(second, top, 88.2m) };
            foreach (var account in accounts) repo.Accounts.Add(account);
            // Saving assigns the AccountId and ParentAccountId values that the billing rows copy
            // below.
            await repo.SaveChangesAsync();

            await using var billing = new BillingStore(repo.Database.GetConnectionString()!);
            billing.Customers.Add(new BillingCustomer { CustomerId = customer.CustomerId, CustomerNumber = customer.CustomerCode, CustomerName = customer.CustomerName });
            billing.Accounts.AddRange(accounts.Select(x => new BillingAccount
            {
                AccountId = x.AccountId, AccountNumber = x.AccountNumber, AccountName = x.AccountName!, CustomerNumber = customer.CustomerCode,
                ParentAccountId = x.ParentAccountId, SiteCode = x.SiteCode, Balance = x.AccountBalance ?? 0,
            }));
            // Skip(1) leaves out the parent, so only the two child accounts get sites and reads.
            foreach (var account in accounts.Skip(1))
            {
                billing.Sites.Add(new BillingSite { SiteCode = account.SiteCode!, SiteName = $"Site {account.AccountNumber}", AccountNumber = account.AccountNumber, NetworkName = "Energex" });
                // 48 half-hourly reads of 1 across yesterday make 48 kWh per site for the day.
                billing.MeterReads.AddRange(Enumerable.Range(0, 48).Select(i => new BillingMeterRead
                {
                    SiteCode = account.SiteCode!, MeterSerial = "M1", Channel = "E1", ReadTime = Today.AddDays(-1).AddMinutes(30 * i), Value = 1,
                }));
            }
            await billing.SaveChangesAsync();
            return 0;
        });
        return (parent, first, second);
    }

    /// <summary>
    /// A daily window of yesterday only, with each requested column summed.
    /// </summary>
    private static DataPointQueryDto Daily(params DataColumnType[] columns) => new()
    {
        FromDate = Today.AddDays(-1), ToDate = Today.AddDays(-1), AggregationLevel = AggregationLevel.Daily,
        Columns = columns.Select(x => new RequestedDataColumn { ColumnType = x, Aggregation = AggregationType.Sum }).ToList(),
    };

    [Fact]
    public async Task HomeDashboardShowsTheAccountSummaryAndTheMarketPrices()
    {
        var (_, first, _) = await AccountsAsync();
        // The price is stamped with the current time so it counts as a current price.
        await app.Db(repo => repo.Database.ExecuteSqlAsync(
            $"INSERT INTO market.trading_price (settlement_date, region_id, rrp) VALUES ({DateTime.Now}, 'QLD1', 84.12)"));
        var client = app.Admin();

        var summary = await client.GetFromJsonAsync<AccountSummaryDto>($"api/org/demo/account/{first}/summary");
        var prices = await client.GetFromJsonAsync<QueryResult<WholeSalePriceItemDto>>("api/market/currentprices");

        // 412.5 is the seeded balance of the first site account.
        Assert.Equal(412.5m, summary!.AccountBalance);
        Assert.Contains(prices!.Items, x => x.RegionId == "QLD1" && x.RRP == 84.12m);
    }

    [Fact]
    public async Task AccountsSearchFindsTheAccountAndItsEditIsWrittenToTheBillingSystem()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();

        // Searching by the unique account number should find exactly one account.
        var found = await client.GetFromJsonAsync<QueryResult<AccountItemDto>>($"api/org/demo/account?Search={first}");
        var edited = await client.PutAsJsonAsync($"api/org/demo/account/{first}",
            new AccountUpdateDto { AccountNumber = first, SiteNickName = "Depot", PrimaryContactEmail = "dana@example.com", PhoneNumber = "0733334444" });
        // An empty email is refused with 400. The assert below shows the stored nickname is still
        // "Depot", not "Other".
        var refused = await client.PutAsJsonAsync($"api/org/demo/account/{first}",
            new AccountUpdateDto { AccountNumber = first, SiteNickName = "Other", PrimaryContactEmail = "" });

        Assert.Equal(first, Assert.Single(found!.Items).AccountNumber);
        Assert.Equal(HttpStatusCode.OK, edited.StatusCode);
        // The answer's single contact carries the email just sent.
        Assert.Equal("dana@example.com", (await edited.Content.ReadFromJsonAsync<AccountDataDto>())!.Contacts.Single().Email);
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        var stored = await app.Db(async repo =>
        {
            await using var billing = new BillingStore(repo.Database.GetConnectionString()!);
            return await billing.Accounts.SingleAsync(x => x.AccountNumber == first);
        });
        Assert.Equal("Depot", stored.SiteNickName);
    }

    [Fact]
    public async Task AccountAnswersItsPrimaryContactForTheContactCardAndItsEditor()
    {
        var (_, first, _) = await AccountsAsync();
        await app.Db(async repo =>
        {
            var account = await repo.Accounts.Items.SingleAsync(x => x.AccountNumber == first);
            // A primary contact with landline, mobile and email, linked to the first account.
            repo.ContactLinks.Add(new ContactLink { AccountId = account.AccountId, ContactType = ContactType.PrimaryContact,
                Contact = new Contact { FirstName = "Dana", Landline = "0733334444", Mobile = "0412345678", Email = "dana@example.com" } });
            await repo.SaveChangesAsync();
            return 0;
        });

        var account = (await Portal().Org["demo"].Account[first].DataAsync()).ToAccountDetailViewModel();

        var contact = Assert.Single(account.Contacts, x => x.ContactType == ContactType.PrimaryContact);
        Assert.Equal(("0733334444", "0412345678", "dana@example.com"), (contact.Landline, contact.Mobile, contact.Email));
        // The view model copies the primary contact's landline, mobile and email onto the
        // account's own fields.
        Assert.Equal(("0733334444", "0412345678", "dana@example.com"), (account.PhoneNumber, account.Mobile, account.PrimaryContactEmail));
    }

    [Fact]
    public async Task AccountEditOfOneFieldKeepsTheOthersInTheBillingSystem()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();
        // This first edit sets every field. A null email is accepted here, while an empty one is
        // refused in the search test.
        await client.PutAsJsonAsync($"api/org/demo/account/{first}", new AccountUpdateDto
        {
            AccountNumber = first, SiteNickName = "Depot", PhoneNumber = "0733334444", Mobile = "0412345678", PrimaryContactEmail = null!,
            BillingAddressDetail = new AddressUpdateDto { HouseNumber = 12, StreetName = "Dock", StreetType = "Rd", SuburbOrPlaceOrLocality = "Pinkenba", State = "QLD", PostCode = "4008" },
        });

        // As the account editor sends a changed nickname: the other fields null, the address with no parts.
        var edited = await client.PutAsJsonAsync($"api/org/demo/account/{first}", new AccountUpdateDto
            { AccountNumber = first, SiteNickName = "Yard", PhoneNumber = null!, Mobile = null!, PrimaryContactEmail = null!, BillingAddressDetail = new() });

        // The edit succeeds even though every other field is null or empty.
        Assert.Equal(HttpStatusCode.OK, edited.StatusCode);
        var (account, contact) = await app.Db(async repo =>
        {
            await using var billing = new BillingStore(repo.Database.GetConnectionString()!);
            return (await billing.Accounts.SingleAsync(x => x.AccountNumber == first), await billing.Contacts.SingleAsync(x => x.AccountNumber == first));
        });
        // Null fields and an address with no parts leave the stored values alone. "12 Dock Rd" is
        // built from house number, street name and type.
        Assert.Equal(("Yard", "12 Dock Rd", "Pinkenba", "4008"), (account.SiteNickName, account.BillingAddressLine, account.BillingSuburb, account.BillingPostcode));
        Assert.Equal(("0733334444", "0412345678"), (contact.Phone, contact.Mobile));
    }

    [Fact]
    public async Task SitesListAndASitesMeterDataComeFromTheBillingSystem()
    {
        var (_, first, second) = await AccountsAsync();
        await app.Db(async repo =>
        {
            await using var billing = new BillingStore(repo.Database.GetConnectionString()!);
            // One export read of 0.5 at noon yesterday, on top of the 48 import reads.
            billing.MeterReads.Add(new BillingMeterRead
            {
                SiteCode = $"S{first}", MeterSerial = "M1", Channel = "B1", ChannelType = MeterChannelType.ActiveEnergyExport,
                ReadTime = Today.AddDays(-1).AddHours(12), Value = 0.5m,
            });
            return await billing.SaveChangesAsync();
        });
        var client = app.Admin();

        var sites = await client.GetFromJsonAsync<QueryResult<SiteItemDto>>($"api/org/demo/site?Search={first}");
        // A site is addressed by its site code, "S" plus the account number.
        var site = await client.GetFromJsonAsync<SiteDataDto>($"api/org/demo/site/S{first}");
        // The columns the site page asks for, read as its meter-data tab's chart reads them.
        var frame = await Portal().Org["demo"].Site[$"S{first}"].MeterData[$"S{first}"].DataPoints.ListAsync(Daily(DataColumnType.ReadTime,
            DataColumnType.LoadProfileStatus, DataColumnType.PeakKwDailyAll, DataColumnType.EstimationReason, DataColumnType.KwhAll));

        Assert.Equal([$"S{first}"], sites!.Items.Select(x => x.SiteCode));
        Assert.Equal(first, site!.AccountNumber);
        var day = Assert.Single(MeterDataHelper.GetGroupedMeterData(frame));
        // The 48 reads of 1 sum to 48 kWh across peak and off-peak. The larger demand is 1.0, and
        // the 0.5 exported comes back as -0.5 generation.
        Assert.Equal((48.0, 1.0, -0.5), (day.peakConsumption + day.offPeakConsumption, Math.Max(day.peakDemand, day.offPeakDemand),
            day.peakGeneration + day.offPeakGeneration));
    }

    [Fact]
    public async Task AMemberWithoutTheLabelResourceListsItsOwnLabelsAsTheAccountsPageAsks()
    {
        var (mine, _, _) = await AccountsAsync();
        // MemberOf is given the parent account and the /org/account resource, and yields the
        // member's client.
        var member = await OrgAdministrationTests.MemberOf(app, mine, "/org/account");

        var labels = await member.GetAsync("api/org/demo/label/Account?PageNum=1&PageSize=1000");
        var created = await member.PostAsJsonAsync("api/org/demo/label/Account", new LabelCreateDto { LabelName = "Mine", LabelDescription = "Mine", Colour = "#f00" });

        Assert.Equal(HttpStatusCode.OK, labels.StatusCode);
        // The member can list labels (200) but is refused when creating one (403).
        Assert.Equal(HttpStatusCode.Forbidden, created.StatusCode);
    }

    [Fact]
    public async Task UsageComparesTwoSitesUnderTheAccountTree()
    {
        var (parent, first, second) = await AccountsAsync();
        var client = app.Admin();

        // With no accountId the tree answers the top level; with the parent's id it answers that
        // parent's children.
        var top = await client.GetFromJsonAsync<TreeQueryResult<AccountNodeDto>>("api/org/demo/account/tree");
        var parentId = top!.Items.Single(x => x.AccountNumber == parent).AccountId;
        var children = await client.GetFromJsonAsync<TreeQueryResult<AccountNodeDto>>($"api/org/demo/account/tree?accountId={parentId}");
        var usage = new List<DataFrame>();
        // Each child site's meter data is queried for yesterday with five columns.
        foreach (var child in children!.Items)
            usage.Add(await Portal().Org["demo"].Site[child.SiteCode].MeterData[child.SiteCode].DataPoints.ListAsync(Daily(DataColumnType.ExportActiveEnergy,
                DataColumnType.ImportActiveEnergy, DataColumnType.TotalActivePowerCalc, DataColumnType.Co2, DataColumnType.Voltage1)));
        // The usage page's comparison charts, consumption first.
        var consumption = ComparisonChartViewHelper.GetChartList(usage)[0].Data.Cast<Plotly.Blazor.Traces.Bar>();

        Assert.True(top.Items.Single(x => x.AccountNumber == parent).IsHasChild);
        Assert.Equal([first, second], children.Items.Select(x => x.AccountNumber));
        // Each consumption bar has one point for the one day, with the value 48 from the day's
        // reads.
        Assert.All(consumption, bar => Assert.Equal(("1", "48"), (bar.X.Count.ToString(), Assert.Single(bar.Y).ToString())));
    }

    /// <summary>
    /// Rows with Tou 0 go to the peak traces and the Tou 1 row to the off-peak ones. The shoulder
    /// trace is empty, and generation is 0 at the peak times.
    /// </summary>
    [Fact]
    public void UsageChartsPlotOffPeakRowsAtTheirOwnTimes()
    {
        // A meter's frame as the usage page reads it (time, consumption, time of use, demand, quality,
        // generation), with its off-peak row at a time that has no peak row.
        var frame = new DataFrame
        {
            Title = "S1",
            DataColumns = new[] { DataColumnType.ReadingDateTime, DataColumnType.Consumption, DataColumnType.Tou, DataColumnType.DemandKva,
                DataColumnType.Quality, DataColumnType.Generation }.Select(x => new DataFrame.DataColumn { DataColumnType = x }).ToList(),
            Data = JsonSerializer.Deserialize<List<object[]>>("""
                [["2024-07-01T12:00:00", 5, 0, 2, 0, 0], ["2024-07-01T23:00:00", 1, 1, 0.5, 0, 0], ["2024-07-02T12:00:00", 6, 0, 3, 0, 0]]
                """)!,
        };
        // A trace's points as "day and hour=value".
        static string Points(IList<object> x, IList<object> y) => string.Join(" ", x.Zip(y, (time, value) => $"{time.ToString()![8..13]}={value}"));
        // Bar and scatter traces keep X and Y on different types, so each is cast before reading.
        // The slice [8..13] of a time text keeps the day and hour, so a noon read on the first
        // becomes "01T12".
        static string Pairs(ITrace trace) => trace is Plotly.Blazor.Traces.Bar bar ? Points(bar.X, bar.Y)
            : Points(((Plotly.Blazor.Traces.Scatter)trace).X, ((Plotly.Blazor.Traces.Scatter)trace).Y);

        // Consumption, demand, peak, peak demand, off-peak, off-peak demand.
        Assert.Equal(["01T12=5 01T23=1 02T12=6", "01T12=2 01T23=0.5 02T12=3", "01T12=5 02T12=6", "01T12=2 02T12=3", "01T23=1", "01T23=0.5"],
            ComparisonChartViewHelper.GetChartList([frame]).Select(chart => Pairs(Assert.Single(chart.Data))));
        // The single view's peak, off-peak, shoulder, generation, peak demand and off-peak demand.
        Assert.Equal(["01T12=5 02T12=6", "01T23=1", "", "01T12=0 02T12=0", "01T12=2 02T12=3", "01T23=0.5"],
            Assert.Single(SingleChartViewHelper.GetChartList([frame])).Data.Select(Pairs));
    }

    [Fact]
    public async Task LabelPutOnTwoAccountsListsThemByLabel()
    {
        var (_, first, second) = await AccountsAsync();
        var client = app.Admin();
        // The account number in the name makes the label unique to this run.
        var name = $"Key {first}";

        var created = await client.PostAsJsonAsync("api/org/demo/label/Account", new LabelCreateDto { LabelName = name, LabelDescription = "Key sites", Colour = "#f00" });
        // The name has a space, so it is escaped in the route.
        var added = await client.PostAsJsonAsync($"api/org/demo/label/Account/{Uri.EscapeDataString(name)}/AddItems", new[] { first, second });
        var listed = await client.GetFromJsonAsync<QueryResult<AccountItemDto>>($"api/org/demo/account?Labels={Uri.EscapeDataString(name)}");
        var account = await client.GetFromJsonAsync<AccountDataDto>($"api/org/demo/account/{first}");

        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        Assert.Equal(HttpStatusCode.OK, added.StatusCode);
        // The listing order is not under test, so the numbers are sorted before comparing.
        Assert.Equal([first, second], listed!.Items.Select(x => x.AccountNumber).Order());
        // Each listed account carries this label and no other.
        Assert.All(listed.Items, x => Assert.Equal(name, Assert.Single(x.Labels).LabelName));
        Assert.Equal(name, Assert.Single(account!.Labels).LabelName);
    }

    [Fact]
    public async Task LabelUpdatedWithItsOwnNameTakesTheNewDescription()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();
        var name = $"Own {first}";
        await client.PostAsJsonAsync("api/org/demo/label/Account", new LabelCreateDto { LabelName = name, LabelDescription = "Old", Colour = "#f00" });

        // Sending the label's own name counts as an update, not a clash with an existing label.
        var updated = await client.PutAsJsonAsync($"api/org/demo/label/Account/{Uri.EscapeDataString(name)}",
            new LabelUpdateDto { LabelName = name, LabelDescription = "New", Colour = "#f00" });
        var label = await client.GetFromJsonAsync<LabelDataDto>($"api/org/demo/label/Account/{Uri.EscapeDataString(name)}");

        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        Assert.Equal("New", label!.LabelDescription);
    }

    [Fact]
    public async Task ReadOnlyLabelRenamedOnTheLabelsScreenStaysReadOnly()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();
        var (name, renamed) = ($"Fixed {first}", $"Kept {first}");
        await client.PostAsJsonAsync("api/org/demo/label/Account", new LabelCreateDto { LabelName = name, LabelDescription = "Fixed", Colour = "#f00", ReadOnlyLabel = true });

        // The update carries only the new name.
        var updated = await client.PutAsJsonAsync($"api/org/demo/label/Account/{Uri.EscapeDataString(name)}", new LabelUpdateDto { LabelName = renamed });
        // The label is read under its new name.
        var label = await client.GetFromJsonAsync<LabelDataDto>($"api/org/demo/label/Account/{Uri.EscapeDataString(renamed)}");

        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        // Renaming keeps the read-only flag it was created with.
        Assert.True(label!.ReadOnly);
    }

    [Fact]
    public async Task DocumentAddedToAnAccountRecordsWhoAddedItAndWhen()
    {
        var (_, first, _) = await AccountsAsync();
        using var form = new MultipartFormDataContent
        {
            { new StringContent("Alteration"), "DocumentType" },
            { new StringContent("Meter board photo"), "Description" },
            { new ByteArrayContent("photo"u8.ToArray()), "files", "board.txt" },
        };

        // The form carries DocumentType, Description and one file under "files".
        var created = await (await app.Admin().PostAsync($"api/org/demo/Account/{first}/documents", form)).Content.ReadFromJsonAsync<AccountDocumentDataDto>();

        // The creator's name is the signed-in admin's display name.
        Assert.Equal("Ada Admin", created!.CreatedName);
        Assert.False(string.IsNullOrEmpty(created.CreatedBy));
        // The creation time is compared by UTC date only.
        Assert.Equal(DateTime.UtcNow.Date, created.CreatedUtc.Date);
    }

    [Fact]
    public async Task NoteOnAnAccountIsAddedEditedAndDeleted()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();

        var created = await (await client.PostAsJsonAsync("api/org/demo/note", new NoteCreateDto
            { EntityType = "Account", EntityRef = first, Title = "Gate code", HtmlContent = "<p>1234</p>" })).Content.ReadFromJsonAsync<NoteDataDto>();
        var edited = await client.PutAsJsonAsync($"api/org/demo/note/{created!.Id}", new NoteUpdateDto { Title = "Gate code", HtmlContent = "<p>4321</p>" });
        var afterEdit = await client.GetFromJsonAsync<NoteDataDto>($"api/org/demo/note/{created.Id}");
        var deleted = await client.DeleteAsync($"api/org/demo/note/{created.Id}");
        // After the delete, the account's note list is empty.
        var listed = await client.GetFromJsonAsync<QueryResult<NoteItemDto>>($"api/org/demo/note?EntityType=Account&EntityRefList={first}");

        Assert.Equal(HttpStatusCode.OK, edited.StatusCode);
        Assert.Equal("<p>4321</p>", afterEdit!.HtmlContent);
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Empty(listed!.Items);
    }

    [Fact]
    public async Task ANoteIsNotDeletedByAMemberWhoDidNotWriteIt()
    {
        var (_, first, _) = await AccountsAsync();
        // A unique email makes the member new on every run.
        var email = $"{OrgAdministrationTests.Unique("nd")}@example.com";
        var (_, _, group) = await OrgAdministrationTests.Member(app, email);
        var noteResource = await app.Db(repo => repo.Resources.Items.Where(x => x.ResourceName == "/org/note").Select(x => x.ResourceId).SingleAsync());
        // The member's group gets full CRUD on notes, so the refusal below cannot come from
        // missing that right.
        await OrgAdministrationTests.Api(app, PortalApp.AdminEmail, "Ada Admin").Org["demo"].Group[group.GroupId].Grants
            .CreateAsync(new GrantUpdateDto { ResourceId = noteResource, Permission = Permission.Crud, GroupId = group.GroupId });
        var created = await (await app.Admin().PostAsJsonAsync("api/org/demo/note", new NoteCreateDto
            { EntityType = "Account", EntityRef = first, Title = "Gate code", HtmlContent = "<p>1234</p>" })).Content.ReadFromJsonAsync<NoteDataDto>();

        // The note was written by the admin and is deleted by the member.
        var deleted = await app.Client(email, "Nia Member").DeleteAsync($"api/org/demo/note/{created!.Id}");
        var kept = await app.Admin().GetFromJsonAsync<NoteDataDto>($"api/org/demo/note/{created.Id}");

        Assert.Equal(HttpStatusCode.Forbidden, deleted.StatusCode);
        // The admin can still read the note, so nothing was deleted.
        Assert.Equal("Gate code", kept!.Title);
    }

    [Fact]
    public async Task NotesOfAnAccountAreListedNewestFirst()
    {
        var (_, first, _) = await AccountsAsync();
        var client = app.Admin();
        // "Older" is posted before "Newer".
        foreach (var title in new[] { "Older", "Newer" })
            await client.PostAsJsonAsync("api/org/demo/note", new NoteCreateDto { EntityType = "Account", EntityRef = first, Title = title, HtmlContent = "<p>x</p>" });

        // The Notes tab offers edit and delete on the list's first note, as the newest.
        var listed = await client.GetFromJsonAsync<QueryResult<NoteItemDto>>($"api/org/demo/note?EntityType=Account&EntityRefList={first}");

        // The note posted last comes first.
        Assert.Equal(["Newer", "Older"], listed!.Items.Select(x => x.Title).ToArray());
    }

    [Fact]
    public async Task NotesOfTwoSitesAreListedEachWithItsOwnSite()
    {
        var (_, first, second) = await AccountsAsync();
        var client = app.Admin();
        // One note per site, each under the entity type "Site".
        foreach (var site in new[] { $"S{first}", $"S{second}" })
            await client.PostAsJsonAsync("api/org/demo/note", new NoteCreateDto { EntityType = "Site", EntityRef = site, Title = $"Access {site}", HtmlContent = "<p>key</p>" });

        // As the site's Notes tab asks: its entity type and its own ref.
        async Task<string[]> Listed(string site) => (await Portal().Org["demo"].Note.ListAsync(
            new NoteQueryDto { EntityType = "Site", EntityRefList = [site] })).Items.Select(x => x.EntityRef).ToArray();

        // Each site's list holds only its own note.
        Assert.Equal([$"S{first}"], await Listed($"S{first}"));
        Assert.Equal([$"S{second}"], await Listed($"S{second}"));
    }
}
