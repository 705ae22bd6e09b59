/*
 * Drives the portal's system administration jobs end to end against the PortalApp fixture's
 * running server. Most calls go through PortalService client objects built over the admin's
 * HttpClient. Raw HttpClient calls are used where the status of a refusal must be checked, and
 * app.Db writes rows directly where no API call makes them. Two tests render admin screens with
 * bunit: the product page, and the replication log tab, whose polling is watched through the
 * Counted handler. One fixture instance serves the whole class, so tests keep their rows apart
 * with random Key() codes and search on them, and the ENV market is made once and then reused
 * through EnvMarket.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service;
using BraroLio.Stubs.AsyncJobs;
using BraroLio.Stubs.CoreMarket;
using MudBlazor.Services;

namespace BraroLio.Tests.Server;

/// <summary>
/// The system administration jobs as Portal.Client's admin screens run them: Portal.Client.Service's client services over the server,
/// signed in as the portal admin.
/// </summary>
public class SystemAdminTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// Hands back the one client it was built with, whatever name is asked for, so the client
    /// services send every call through that client and its sign-in header.
    /// </summary>
    private sealed class OneClient(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    /// <summary>
    /// Builds a new service graph on each call, over the admin client. Tests that make several
    /// calls keep one in a local such as core.
    /// </summary>
    private IService Portal() => new PortalService(new HttpClientService(new OneClient(app.Admin())));

    /// <summary>
    /// Eight hex characters from a new GUID (the "N" format has no hyphens). This is enough to keep
    /// one test's codes, names and searches apart from other tests' rows in the shared database.
    /// </summary>
    private static string Key() => Guid.NewGuid().ToString("N")[..8];

    /// <summary>The market the price feed reads (ENV), made through the API by the first test that needs it.</summary>
    private async Task<int> EnvMarket() =>
        await app.Db(repo => repo.Markets.Items.Where(x => x.MarketCode == "ENV").Select(x => (int?)x.MarketId).FirstOrDefaultAsync())
        ?? (await Portal().Core.Market.CreateAsync(new MarketDataCreateDto { MarketCode = "ENV", MarketDescription = "Certificates", TimeZoneRegion = "AEST" })).MarketId;

    [Fact]
    public async Task OrgIsCreatedAndListedByAdminsOnlyAndItsCodeOnce()
    {
        // The code carries a random key, so the duplicate check below meets only this test's own
        // org.
        var code = "org" + Key();

        var created = await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = code, OrgName = "Acme Energy" });

        Assert.Equal("Acme Energy", created.OrgName);
        Assert.Contains((await Portal().Org.ListAsync(new OrgQueryDto())).Items, x => x.OrgCode == code);
        // The same code is posted again, this time raw, so the refusal's status can be asserted.
        var again = await app.Admin().PostAsJsonAsync("api/org", new OrgUpdateDto { OrgCode = code, OrgName = "Other" });
        Assert.False(again.IsSuccessStatusCode);
        // A signed-in user who is not the portal admin is expected to get 403 when creating an
        // org.
        var byUser = await app.Client($"u{Key()}@example.com", "Una User").PostAsJsonAsync("api/org", new OrgUpdateDto { OrgCode = "x" + code, OrgName = "X" });
        Assert.Equal(HttpStatusCode.Forbidden, byUser.StatusCode);
        // Counting codes that end in code also catches the user's "x"-prefixed code. A count of 1
        // therefore shows that neither refused create was stored.
        Assert.Equal(1, await app.Db(repo => repo.Orgs.Items.CountAsync(x => x.OrgCode.EndsWith(code))));
    }

    [Fact]
    public async Task OrgListIsNarrowedByItsSearchOnCodeOrNameAndCountsEveryMatch()
    {
        // The key goes into the first org's code and into the second org's name, so the search has
        // to match on both fields.
        var key = Key();
        await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = "a" + key, OrgName = "Acme Energy" });
        await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = "org" + Key(), OrgName = "Beta " + key });

        // PageSize 1 keeps one item while TotalCount still counts both matches. The test expects
        // the code match to be the item shown.
        var page = await Portal().Org.ListAsync(new OrgQueryDto { Search = key, PageSize = 1 });

        Assert.Equal(2, page.TotalCount);
        Assert.Equal("a" + key, Assert.Single(page.Items).OrgCode);
    }

    [Fact]
    public async Task AdminOpensTheOrgItCreated()
    {
        var code = "org" + Key();
        await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = code, OrgName = "Acme Energy" });

        // Me returns the org as seen by the signed-in user, and the portal admin is expected to be
        // flagged as its admin.
        var me = await Portal().Org[code].Me.DataAsync();

        Assert.Equal(code, me.OrgCode);
        Assert.True(me.IsAdmin);
    }

    [Fact]
    public async Task PortalChangeIsListedInThePortalEvents()
    {
        var code = "org" + Key();
        await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = code, OrgName = "Acme Energy" });

        // Relies on the first match listed for this search being the event that the create above
        // just logged, so its payload carries the new code.
        var latest = (await Portal().Core.Event.ListAsync(new EventQueryDto { Search = "/api/org answered" })).Items[0];

        Assert.Contains(code, (await Portal().Core.Event[latest.EventId].DataAsync()).Payload);
    }

    [Fact]
    public async Task OrgIsUpdatedButNotToATakenCodeAndItsSettingsListed()
    {
        var code = "org" + Key();
        await Portal().Org.CreateAsync(new OrgUpdateDto { OrgCode = code, OrgName = "Acme Energy" });

        // Renames the org. From here on it is reached only under its new code, code plus "r".
        await Portal().Org[code].UpdateAsync(new OrgUpdateDto { OrgCode = code + "r", OrgName = "Acme Retail" });

        Assert.Equal("Acme Retail", (await Portal().Org[code + "r"].DataAsync()).OrgName);
        // Moving this org onto the code of the seeded demo org must be refused.
        var taken = await app.Admin().PutAsJsonAsync($"api/org/{code}r", new OrgUpdateDto { OrgCode = "demo", OrgName = "X" });
        Assert.False(taken.IsSuccessStatusCode);
        // Lists the settings of the seeded demo org, which is expected to include
        // ExternalOrgProvider.
        var settings = await Portal().Org["demo"].OrgSetting.ListAsync(new OrgSettingQueryDto());
        Assert.Contains(settings.Items, x => x.SettingName == "ExternalOrgProvider");
    }

    [Fact]
    public async Task PortalEventsListThePortalsOwnEvents()
    {
        var key = Key();
        var ids = await app.Db(async repo =>
        {
            // Writes one event for core and one for demo, both with the key in their description.
            // The portal's event list is expected to return only the core one, ids[0].
            var events = new[] { "core", "demo" }.Select(org => new EventLog
            {
                ReferenceId = Guid.NewGuid(), EventName = "OrgCreated", OrgCode = org, Description = $"created {key}",
                Level = "Information", EventLogTypeId = EventLogTypeEnum.Audit, TimeStamp = DateTime.UtcNow,
            }).ToArray();
            repo.Events.AddRange(events);
            await repo.SaveChangesAsync();
            // EventId is filled in by SaveChangesAsync, so the ids are read only after the save.
            return events.Select(x => x.EventId).ToArray();
        });

        var listed = await Portal().Core.Event.ListAsync(new EventQueryDto { Search = key });

        Assert.Equal(ids[0], Assert.Single(listed.Items).EventId);
        Assert.Equal("OrgCreated", (await Portal().Core.Event[ids[0]].DataAsync()).EventName);
    }

    [Fact]
    public async Task MarketProductAndPeriodAreCreatedAndEdited()
    {
        var core = Portal().Core;
        // The market is shared. Its update below keeps the same code and time zone, so other tests
        // reading ENV still find it.
        var market = await EnvMarket();
        var edited = await core.Market["ENV"].UpdateAsync(new MarketDataUpdateDto
            { MarketCode = "ENV", MarketDescription = "Environmental certificates", TimeZoneRegion = "AEST" });
        Assert.Equal("Environmental certificates", edited.MarketDescription);

        // Availability spans two calendar years with DatePeriod CY, giving one period per year,
        // each coded as the scheme, "-CY" and the year.
        var product = new PpProductUpdateDto
        {
            MarketId = market, Scheme = "LGC", Region = "NSW", Unit = "$/Certificate", DatePeriod = "CY",
            AvailableFrom = new DateOnly(2031, 1, 1), AvailableTo = new DateOnly(2032, 12, 31), TradingStartDate = 300,
            TradingEndDays = 5, ProductStatusEnum = PPStatusEnum.Pending, Active = true,
        };
        var created = await core.PpProduct.CreateAsync(product);
        Assert.Equal(["LGC-CY2031", "LGC-CY2032"], created.ProductPeriods.Select(x => x.Code).Order());

        // Changing only TradingEndDays must keep the same two periods rather than add new ones.
        product.TradingEndDays = 10;
        var updated = await core.PpProduct[created.ProductId].UpdateAsync(product);
        Assert.Equal(["LGC-CY2031", "LGC-CY2032"], updated.ProductPeriods.Select(x => x.Code).Order());
        // Takes the earlier of the two periods.
        var period = updated.ProductPeriods.OrderBy(x => x.Period.FromDate).First();
        // Ten trading-end days back from the last day of the period's year: day 31 minus 10 gives
        // day 21.
        Assert.Equal(new DateOnly(2031, 12, 21), period.LastDateToTrade);

        // The period is suspended by id, then read back and resumed by code, so both keys must
        // reach the same period.
        await core.PpProductPeriod[period.Id].SuspendProductPeriodAsync(true);
        Assert.True((await core.PpProductPeriod[period.Code].DataAsync()).IsSuspended);
        await core.PpProductPeriod[period.Code].SuspendProductPeriodAsync(false);
        Assert.False((await core.PpProductPeriod[period.Code].DataAsync()).IsSuspended);
    }

    [Fact]
    public async Task ProductSavedOnItsPageKeepsItsIcon()
    {
        // A random scheme keeps this product's periods apart from other tests' products on the
        // shared market.
        var product = await Portal().Core.PpProduct.CreateAsync(new PpProductUpdateDto
        {
            MarketId = await EnvMarket(), Scheme = "S" + Key(), Region = "NSW", Unit = "$/Certificate", DatePeriod = "CY",
            AvailableFrom = new DateOnly(2033, 1, 1), AvailableTo = new DateOnly(2033, 12, 31), TradingStartDate = 300,
            TradingEndDays = 5, ProductStatusEnum = PPStatusEnum.Pending, Active = true, IconUrl = "/img/lgc.png",
        });
        // Loose JS interop returns defaults for any JS call the MudBlazor page makes, instead of
        // failing the render.
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        // The page's portal service wraps the same kind of admin client services, so its save goes
        // to the running server.
        ctx.Services.AddSingleton(sp => new AlsalioPortalService(new TenantConfig(), sp.GetRequiredService<NavigationManager>(), Portal(),
            new MemoryCache(new MemoryCacheOptions()), new BraroLio.Portal.ClientSecurityService.ClientSecurityService()));
        // Opens the product page on the product just made, passed in by ProductId.
        var cut = ctx.Render<BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Products.Products>(p => p.Add(c => c.ProductId, (int?)product.ProductId));

        // Waits until the loaded page shows exactly one Save button; Single throws while none is
        // there.
        cut.WaitForAssertion(() => cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save"), TimeSpan.FromSeconds(10));
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Save").Click();
        // "Saved" appearing in the markup shows that the save call has been answered.
        cut.WaitForAssertion(() => Assert.Contains("Saved", cut.Markup), TimeSpan.FromSeconds(10));

        // Read back from the server: saving from the page must keep the stored IconUrl.
        Assert.Equal("/img/lgc.png", (await Portal().Core.PpProduct[product.ProductId].DataAsync()).IconUrl);
    }

    [Fact]
    public async Task PeriodOpenForTradingAnswersTheMarketsLastTradePrice()
    {
        var core = Portal().Core;
        // Next year's product, so its period lies ahead of today.
        var (scheme, year) = ("S" + Key(), DateTime.Today.Year + 1);
        var market = await EnvMarket();
        var product = await core.PpProduct.CreateAsync(new PpProductUpdateDto
        {
            MarketId = market, Scheme = scheme, Region = "NSW", Unit = "$/Certificate", DatePeriod = "CY",
            AvailableFrom = new DateOnly(year, 1, 1), AvailableTo = new DateOnly(year, 12, 31), TradingStartDate = 400,
            TradingEndDays = 5, ProductStatusEnum = PPStatusEnum.Active, Active = true,
        });
        // The trade's product code is the scheme followed by the year, matching the calendar-year
        // product made above. The trade time is set two days back.
        var trade = new ProductTradeInfo { ProductCode = scheme + year, LastTradePrice = 41.25m, LastTradeTime = DateTime.UtcNow.AddDays(-2),
            PpProductScheme = new() { Scheme = scheme, IsCalendarYearProduct = true, Year = year } };
        // The server's ICoreMarketApi is a TradeFileMarketApi that reads trades from its File, so
        // writing this JSON there sets what the price feed sees.
        await File.WriteAllTextAsync(((TradeFileMarketApi)app.Portal.Services.GetRequiredService<ICoreMarketApi>()).File, JsonSerializer.Serialize(new[] { trade }));

        // The market service is resolved inside its own scope. SaveMarketPricesAsync reads the
        // trades and stores their prices.
        using (var scope = app.Portal.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ICoreMarketService>().SaveMarketPricesAsync(null);

        // The product has a single period, whose market data is asked for by its code.
        var priced = await core.PpProductPeriod[Assert.Single(product.ProductPeriods).Code!].GetMarketDataAsync();
        Assert.Equal(41.25m, priced.CurrentPrice.LastPrice);
        // The period's stored closing price is a double, hence 41.25 without the m suffix.
        Assert.Equal(41.25, Assert.Single((await core.PpProduct[product.ProductId].DataAsync()).ProductPeriods).LatestClosingPrice);
    }

    [Fact]
    public async Task ReplicationNodesActivitiesAndLogsAreMonitored()
    {
        var key = Key();
        // Seeds a failed customer node under an org node of demo, with one activity node and two
        // logs. Returns the failed node's id and the first log's id.
        var (node, firstLog) = await app.Db(async repo =>
        {
            var org = await repo.Orgs.Items.FirstAsync(x => x.OrgCode == "demo");
            var parent = new ReplicationJobNode { OrgId = org.OrgId, ReplicationNodeTypeId = ReplicationNodeTypes.Org, EntityName = "demo", LastTimeCheckedUtc = DateTime.UtcNow };
            var failed = new ReplicationJobNode
            {
                OrgId = org.OrgId, ParentReplicationJobNode = parent, ReplicationNodeTypeId = ReplicationNodeTypes.Customer, EntityName = key,
                ReplicationJobStatusId = ReplicationJobStatuses.Failed, ErrorMessage = "missing ABN", ErrorCounter = 2, LastTimeCheckedUtc = DateTime.UtcNow,
            };
            // Adding the child also adds its parent, through the ParentReplicationJobNode
            // navigation.
            repo.ReplicationJobNodes.Add(failed);
            repo.ReplicationActivityNodes.Add(new ReplicationActivityNode { ParentReplicationJobNode = failed, RemoteTableName = "tbl" + key, RemoteKey = key, LastTimeCheckedUtc = DateTime.UtcNow });
            var logs = new[] { "started", "failed" }.Select(m => new ReplicationLog { ReplicationJobNode = failed, LogMessage = $"{key} {m}", CreatedUtc = DateTime.UtcNow }).ToArray();
            repo.ReplicationLogs.AddRange(logs);
            await repo.SaveChangesAsync();
            return (failed.ReplicationJobNodeId, logs[0].ReplicationLogId);
        });
        var core = Portal().Core;

        // The failed node is expected in the summary under demo, Customer and Failed.
        Assert.Contains((await core.ReplicationJobNode.GetReplicationJobNodeSummary(new ReplicationSummaryQueryDto())).Items,
            x => x.OrgCode == "demo" && x.TypeName == "Customer" && x.StatusName == "Failed");
        Assert.Contains((await core.ReplicationJobNode.GetReplicationTopNodes(new ReplicationTopNodesQueryDto())).Items, x => x.EntityKey == key);
        // Type "Node" asks for another view of the top nodes; both views are expected to hold the
        // key.
        Assert.Contains((await core.ReplicationJobNode.GetReplicationTopNodes(new ReplicationTopNodesQueryDto { Type = "Node" })).Items, x => x.EntityKey == key);
        Assert.Contains("tbl" + key, (await core.ReplicationActivityNode.ListAsync(new ReplicationActivityDataQueryDto())).Items.Select(x => x.RemoteTableName));
        Assert.Equal(ReplicationNodeTypes.Customer,
            (await core.ReplicationActivityNode.ListAsync(new ReplicationActivityDataQueryDto())).Items.Single(x => x.RemoteKey == key).ParentNodeType);
        // LastRequestedId asks only for logs after the first one, so of this node's two logs only
        // "failed" comes back.
        var newer = await core.ReplicationLog.ListAsync(new LogDataQueryDto { LastRequestedId = firstLog, Search = key });
        Assert.Equal($"{key} failed", Assert.Single(newer.Items).Message);

        // Suspend sets Suspended. Enable then resets the node to NotStarted and clears its error
        // message.
        await core.ReplicationJobNode[node].SuspendNode();
        Assert.Equal(ReplicationJobStatuses.Suspended, (await core.ReplicationJobNode[node].DataAsync()).ReplicationJobStatusId);
        await core.ReplicationJobNode[node].EnableNode();
        var enabled = await core.ReplicationJobNode[node].DataAsync();
        Assert.Equal(ReplicationJobStatuses.NotStarted, enabled.ReplicationJobStatusId);
        Assert.Null(enabled.ErrorMessage);
    }

    [Fact]
    public async Task LogTabStopsPollingOnceClosed_AfterItsParametersWereSetAgain()
    {
        // Counted sees every request the tab sends, so polling can still be measured after the tab
        // is closed.
        var counted = new Counted();
        await using var ctx = LogScreens(counted);
        var cut = OpenLogTab(ctx);

        // Sets the parameters again before closing, the case in which the tab must still stop its
        // timer.
        cut.Render(p => p.Add(c => c.OrgCode, "demo"));
        await ctx.DisposeComponentsAsync();
        // From here on, any late request hangs instead of reaching the server, but it is still
        // counted.
        counted.Closed = true;
        // The first wait lets a request already under way be counted. After that, the count must
        // not grow during the next 2.5 seconds.
        await Task.Delay(1500);
        var sent = counted.Sent;
        await Task.Delay(2500);

        Assert.Equal(sent, counted.Sent);
    }

    [Fact]
    public async Task LogTabShowsEachEntryOnce_AfterItsParametersWereSetAgain()
    {
        var key = Key();
        await AddLogs(key);
        await using var ctx = LogScreens();
        var cut = OpenLogTab(ctx);

        // Calls SetParametersAsync on the renderer's dispatcher with the same OrgCode, as a parent
        // re-render would.
        Task SetAgain() => cut.InvokeAsync(() => cut.Instance.SetParametersAsync(ParameterView.FromDictionary(new Dictionary<string, object?> { ["OrgCode"] = "demo" })));

        await SetAgain();
        // Newest first, and each entry exactly once, even after the parameters were set again.
        Assert.Equal([$"{key} 2", $"{key} 1"], Shown(cut, key));
        await Task.Delay(1500); // a tick has left the newest id shown on the tab's query
        await SetAgain();
        // After a tick has moved the query on, setting the parameters again must not add the
        // newest entries a second time.
        Assert.Equal([$"{key} 2", $"{key} 1"], Shown(cut, key));
    }

    [Fact]
    public async Task LogTabAddsEachNewEntryOnce_WhenItsListCallsOutlastTheTimerPeriod()
    {
        var counted = new Counted();
        await using var ctx = LogScreens(counted);
        var cut = OpenLogTab(ctx);
        // Each request now takes 2.5 seconds. The delay is set after the first load, so only the
        // polls are slowed.
        counted.Delay = TimeSpan.FromSeconds(2.5);
        var key = Key();

        await AddLogs(key);
        // Waits for both new entries, then 2.5 seconds more so that slow ticks still in flight can
        // land. None of them may repeat an entry.
        cut.WaitForAssertion(() => Assert.Equal(2, Shown(cut, key).Count), TimeSpan.FromSeconds(10));
        await Task.Delay(2500);
        counted.Closed = true; // the ticks still waiting are held, so none is answered after the screen is gone

        // Read on the renderer's dispatcher, so the grid's items are not read while a render is
        // changing them.
        Assert.Equal([$"{key} 2", $"{key} 1"], await cut.InvokeAsync(() => Shown(cut, key)));
    }

    /// <summary>The admin's screens over the server, through <paramref name="counted"/> when one is given.</summary>
    private BunitContext LogScreens(Counted? counted = null)
    {
        // Without a counter, the plain admin client is used. With one, a client goes through the
        // Counted handler; it has no sign-in of its own, so the admin's Authorization header is
        // copied onto it.
        var client = counted == null ? app.Admin() : app.Portal.CreateDefaultClient(counted);
        client.DefaultRequestHeaders.Authorization = app.Admin().DefaultRequestHeaders.Authorization;
        return OrgAdministrationTests.Screens(new PortalService(new HttpClientService(new OneClient(client))));
    }

    /// <summary>Renders the log tab and waits for its first load.</summary>
    private static IRenderedComponent<ReplicationLogTab> OpenLogTab(BunitContext ctx)
    {
        var cut = ctx.Render<ReplicationLogTab>();
        // The .blink element's text is non-empty once the tab has loaded.
        cut.WaitForAssertion(() => Assert.NotEqual(string.Empty, cut.Find(".blink").TextContent), TimeSpan.FromSeconds(10));
        return cut;
    }

    /// <summary>Writes the log entries "{key} 1" and "{key} 2" under a new job node of org demo.</summary>
    private Task<int> AddLogs(string key) => app.Db(async repo =>
    {
        // The node gets only an org and a name, which is enough to hang the logs on.
        var node = new ReplicationJobNode { OrgId = (await repo.Orgs.Items.FirstAsync(x => x.OrgCode == "demo")).OrgId, EntityName = key, LastTimeCheckedUtc = DateTime.UtcNow };
        // Two entries, "1" then "2", with no other field set apart from the time.
        repo.ReplicationLogs.AddRange(new[] { 1, 2 }.Select(n => new ReplicationLog { ReplicationJobNode = node, LogMessage = $"{key} {n}", CreatedUtc = DateTime.UtcNow }).ToArray());
        await repo.SaveChangesAsync();
        // The node's id is known only after SaveChangesAsync.
        return node.ReplicationJobNodeId;
    });

    /// <summary>The messages of the key's entries in the log tab's grid, top first.</summary>
    private static List<string> Shown(IRenderedComponent<ReplicationLogTab> cut, string key) =>
        cut.FindComponent<AlsalioVirtualizeDataGrid<LogViewModel>>().Instance.Items!.Select(x => x.Message).Where(x => x.StartsWith(key)).ToList();

    /// <summary>Counts the requests and answers each after Delay; once closed, holds them unanswered, so no poll outlives the server it asks.</summary>
    private sealed class Counted : DelegatingHandler
    {
        /// <summary>
        /// Volatile because the test sets it while requests are running on other threads.
        /// </summary>
        public volatile bool Closed;
        /// <summary>
        /// Defaults to zero, so requests pass through undelayed until a test sets it.
        /// </summary>
        public TimeSpan Delay;
        /// <summary>
        /// Changed only through Interlocked and read through Volatile, since requests may arrive at
        /// the same time.
        /// </summary>
        private int _sent;
        public int Sent => Volatile.Read(ref _sent);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Counted on arrival, before the delay, so a request counts even if it never gets an
            // answer.
            Interlocked.Increment(ref _sent);
            await Task.Delay(Delay);
            // Closed is read after the delay. Once it is set, the request awaits a
            // TaskCompletionSource that nothing completes, so it never reaches the server.
            return await (Closed ? new TaskCompletionSource<HttpResponseMessage>().Task : base.SendAsync(request, cancellationToken));
        }
    }

    [Fact]
    public async Task AsyncJobIsSuspendedResumedTerminatedAndPurgedThroughTheJobService()
    {
        // The fixture's JobHost, whose instances the job service endpoints act on.
        var host = app.Portal.Services.GetRequiredService<JobHost>();
        // Started directly on the host with an empty JSON input, then driven through the API by
        // instance id.
        var job = host.Start(AsyncService.FileRequestJob, "{}", TimeSpan.FromHours(1));
        var asyncJob = Portal().Core.AsyncJob;

        await asyncJob.SuspendJobInstance(job.InstanceId);
        // The started job object's Status follows each endpoint call and is read after each one.
        Assert.Equal(JobStatus.Suspended, job.Status);
        await asyncJob.ResumeJobInstance(job.InstanceId);
        Assert.Equal(JobStatus.Pending, job.Status);
        await asyncJob.TerminateJobInstance(job.InstanceId);
        Assert.Equal(JobStatus.Terminated, job.Status);
        await asyncJob.PurgeJobInstance(job.InstanceId);
        // Purging removes the instance from the host's list.
        Assert.DoesNotContain(host.Instances, x => x.InstanceId == job.InstanceId);
    }

    [Fact]
    public async Task StartingAReplicationNodeStartsItsJob()
    {
        // A bare node under the first org; the start call needs only its id.
        var node = await app.Db(async repo =>
        {
            var entity = new ReplicationJobNode { OrgId = (await repo.Orgs.Items.FirstAsync()).OrgId, EntityName = Key(), LastTimeCheckedUtc = DateTime.UtcNow };
            repo.ReplicationJobNodes.Add(entity);
            await repo.SaveChangesAsync();
            return entity.ReplicationJobNodeId;
        });

        await Portal().Core.ReplicationJobNode[node].StartNode();

        // The job started for the node is found by its name and by the node's id in its JSON
        // input.
        Assert.Contains(app.Portal.Services.GetRequiredService<JobHost>().Instances,
            x => x.Name == "ProcessReplicationNode" && x.Input.Contains($"\"ReplicationJobNodeId\":{node}"));
    }
}
