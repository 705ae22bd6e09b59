/*
 * Exercises progressive purchasing end to end against the PortalApp server, signed in as its
 * admin. Market writes a product with two quarterly periods, their prices and a customer straight
 * into the database. Agreement posts a purchase group and a contract over them through the API,
 * then sets each tranche's volume. Nomination submits a buy order on the first tranche, and Move
 * walks a nomination through statuses. Each test passes its own code, so its products, groups and
 * contracts stay apart on the shared database.
 */
using System.Net.Http.Json;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Caching.Memory;
using MudBlazor;
using MudBlazor.Services;
using BraroLio.Common.Services;
using BraroLio.Portal.Controls.General;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities.Settlement;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using static BraroLio.Portal.Model.Interface.ProgressivePurchasing.ISwapContract;

namespace BraroLio.Tests.Server;

/// <summary>
/// Progressive purchasing through the server: dashboard, agreements and tranches, purchase groups, the buy order
/// with its SMS code, nominations and offers, purchase swaps and swap contracts.
/// </summary>
public class ProgressivePurchasingTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// Prefix of the demo org's API routes; every request below appends its path to it.
    /// </summary>
    private const string Org = "api/org/demo/";
    /// <summary>
    /// The first day of next year, so periods and contracts start in the future whenever the tests
    /// run. Trading opens a year earlier, so today always falls inside the trading window.
    /// </summary>
    private static readonly DateOnly From = new(DateTime.Today.Year + 1, 1, 1);

    /// <summary>
    /// xUnit builds a fresh class instance per test, so each test gets a newly signed-in admin
    /// client.
    /// </summary>
    private readonly HttpClient _admin = app.Admin();

    /// <summary>
    /// When the status is not a success, the test fails with the response body as its message, so
    /// server errors show their text. Otherwise the body is deserialized and taken as non-null.
    /// </summary>
    private static async Task<T> Read<T>(Task<HttpResponseMessage> request)
    {
        var response = await request;
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>
    /// Rows from outside the portal: a product with two quarterly periods in next year's first half and its prices
    /// (system admin, market feed) and a customer (billing replication).
    /// </summary>
    private Task<(int ProductId, int CustomerId)> Market(string code) => app.Db(async repo =>
    {
        var org = await repo.Orgs.Items.SingleAsync(x => x.OrgCode == "demo");
        // AvailableFrom to AvailableTo covers exactly next year, and both periods fall inside it.
        // The product name equals its code, which the dashboard test relies on.
        var product = new Product
        {
            ProductCode = code, ProductName = code, Region = "NSW", Unit = "$/MWh", DatePeriod = "Q", Active = true,
            ProductStatus = PPStatusEnum.Active, AvailableFrom = From, AvailableTo = From.AddYears(1),
            Market = new Market { MarketCode = "NEM", Calendars = new Calendar { OrgId = org.OrgId, CalendarName = code } },
        };
        // Months 0 and 3 give the first two quarters. Period 0 runs from From to the day before
        // From plus three months. Period 3 runs from From plus three months to the day before From
        // plus six. The codes come out as code-0 and code-3, which the tests sort and compare.
        foreach (var month in new[] { 0, 3 })
            product.ProductPeriods.Add(new ProductPeriod
            {
                PeriodCode = $"{code}-{month}", PeriodName = $"{code}-{month}", Status = PPStatusEnum.Active,
                PeriodStartDate = From.AddMonths(month), PeriodEndDate = From.AddMonths(month + 3).AddDays(-1),
                TradingStartDate = From.AddYears(-1), TradingEndDate = From.AddMonths(month + 3), CreatedTimeStampUtc = DateTime.UtcNow,
                ProductPriceHistories =
                {
                    new ProductPriceHistory
                    {
                        // One price row per period, so the product has two in all; the dashboard
                        // test counts them.
                        TradingDateTime = DateTime.UtcNow.Date, OpenPrice = 100, ClosePrice = 101, HighPrice = 103, LowPrice = 99,
                        CurrentPrice = 101, BidPrice = 100, AskPrice = 102, Volume = 50, CreatedTimeStampUtc = DateTime.UtcNow,
                    },
                },
            });
        // The customer shares the product's code, so each test's purchase group is created against
        // its own customer.
        var customer = new Customer { OrgId = org.OrgId, CustomerCode = code, CustomerName = code, Active = true };
        repo.Add(product);
        repo.Add(customer);
        await repo.SaveChangesAsync();
        // The ids exist only after SaveChanges has run.
        return (product.ProductId, customer.CustomerId);
    });

    /// <summary>A purchase group and its agreement (volume 100 a tranche, nominations of up to 50 in tens), as the screens send them.</summary>
    private async Task<PurchaseContractDataDto> Agreement(string code)
    {
        // Database rows for the product and customer come first, because the group and the
        // contract refer to their ids.
        var (productId, customerId) = await Market(code);
        // The admin's own user; the contract records its LoginId as the creator.
        var me = await Read<UserDataDto>(_admin.GetAsync(Org + "me"));
        // The contract below links to this group by name, not by id, so the group name must be
        // unique per test.
        var group = await Read<PurchaseGroupDataDto>(_admin.PostAsJsonAsync(Org + "purchaseGroup",
            new PurchaseGroupCreateDto { PurchaseGroupName = code, CustomerId = customerId }));
        // The contract spans From to the day before six months on, covering both quarterly
        // periods, so the server gives it one tranche per period. Nominations are capped at 50 in
        // steps of 10, with at most 5 of them, and the retail margin is 2.
        var contract = await Read<PurchaseContractDataDto>(_admin.PostAsJsonAsync(Org + "PurchaseContract", new PurchaseContractCreateDto
        {
            PurchaseGroupName = group.PurchaseGroupName, Products = [new PpProductItemDto { ProductId = productId }], Region = "NSW",
            DatePeriod = "Q", Active = true, ContractFromDate = From, ContractToDate = From.AddMonths(6).AddDays(-1),
            SubmitTime = new TimeOnly(10, 0), ResponseTime = new TimeOnly(15, 0), ForceNominationDays = 5, RetailMargin = 2,
            MaxNominations = 5, MaxVolumePerNomination = 50, VolumeIncrement = 10, CreatedByLoginId = me.LoginId,
        }));
        // Each tranche's volume is set to 100 through its own endpoint. The contract returned is
        // still the creation response, so tests that need stored volumes read it again.
        foreach (var period in contract.PurchaseContractPeriods)
            await Read<PurchaseContractPeriodDataDto>(_admin.PutAsJsonAsync(Org + $"PurchaseContractPeriod/{period.PurchaseContractPeriodId}",
                new PurchaseContractPeriodUpdateDto { Volume = 100 }));
        return contract;
    }

    /// <summary>A nomination of 50 at 101 on the agreement's first tranche, submitted as the buy order sends it.</summary>
    private Task<ContractNominationDataDto> Nomination(PurchaseContractDataDto contract) =>
        Read<ContractNominationDataDto>(_admin.PostAsJsonAsync(Org + "ContractNomination", new ContractNominationCreateDto
        {
            PurchaseContractPeriodId = contract.PurchaseContractPeriods[0].PurchaseContractPeriodId, NominationVolume = 50,
            NominationPrice = 101, NominationStatusId = NominationStatusEnum.Submitted, ProductType = contract.PurchaseContractProductType,
            Source = "Portal", NominationDate = DateTime.UtcNow, ExpiryDateTime = DateTime.UtcNow,
        }));

    /// <summary>Moves the nomination through each status in turn, as the trader's and customer's screens do.</summary>
    private async Task Move(ContractNominationDataDto nomination, params NominationStatusEnum[] statuses)
    {
        // Each status is a separate request that must succeed. The server refuses skipped steps,
        // as the status test shows, so callers list every intermediate status in order.
        foreach (var status in statuses)
            (await _admin.PutAsJsonAsync(Org + "ContractNomination/update-status",
                new UpdateNominationStatusDto { NominationNumber = nomination.NominationNumber, NewStatus = status })).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task AgreementIsCreatedWithATrancheForEachProductPeriodInItsDates()
    {
        var contract = await Agreement("AGR");

        // Reading the contract again confirms the volumes set after creation were stored. The
        // codes are sorted so the check doesn't depend on the server's order.
        var read = await Read<PurchaseContractDataDto>(_admin.GetAsync(Org + $"PurchaseContract/{contract.ContractNumber}"));
        Assert.Equal(["AGR-0", "AGR-3"], read.PurchaseContractPeriods.Select(p => p.ProductPeriod.Code).Order());
        Assert.All(read.PurchaseContractPeriods, p => Assert.Equal(100, p.Volume));
    }

    [Fact]
    public async Task AgreementMovedToAnotherProductTakesThatProductsTranches()
    {
        var contract = await Agreement("MOV");
        var (other, _) = await Market("MVB");
        var me = await Read<UserDataDto>(_admin.GetAsync(Org + "me"));

        // Only the product list changes; the server replaces the tranches with the two periods of
        // the new product.
        var updated = await Read<PurchaseContractDataDto>(_admin.PutAsJsonAsync(Org + $"PurchaseContract/{contract.ContractNumber}",
            new PurchaseContractUpdateDto { Products = [new PpProductItemDto { ProductId = other }], UpdatedBy = me.LoginId }));

        Assert.Equal(["MVB-0", "MVB-3"], updated.PurchaseContractPeriods.Select(p => p.ProductPeriod.Code).Order());
    }

    [Fact]
    public async Task DashboardShowsTheGroupsActiveAgreementWithItsTranchesAndPrices()
    {
        var contract = await Agreement("DSH");

        // The dashboard is filtered by the group name, which Agreement set to the code, so Single
        // finds only this test's row.
        var dashboard = (await Read<QueryResult<PpDashboardItemDto>>(_admin.GetAsync(Org + "Dashboard?GroupName=DSH"))).Items.Single();

        // ProductNameSelected is the product's name, which Market made equal to its code.
        Assert.Equal("DSH", dashboard.ProductNameSelected);
        Assert.Equal(contract.ContractNumber, dashboard.PurchaseContract!.ContractNumber);
        // Two tranches and two price rows match the product's two periods.
        Assert.Equal(2, dashboard.PurchaseContract.PurchaseContractPeriods.Count);
        Assert.Equal(2, dashboard.ProductPriceHistories.Count);
    }

    [Fact]
    public async Task ApprovedNominationIsPurchasedAndSubmittedOnePendingInTheAgreementAndDashboard()
    {
        var contract = await Agreement("APR");
        // The first nomination moves from Submitted through Acknowledged and Accepted to Approved,
        // which counts as purchased. The second stays Submitted and counts as pending.
        var approved = await Nomination(contract);
        await Move(approved, NominationStatusEnum.Acknowledged, NominationStatusEnum.Accepted, NominationStatusEnum.Approved);
        await Nomination(contract);
        var id = contract.PurchaseContractPeriods[0].PurchaseContractPeriodId;

        var read = await Read<PurchaseContractDataDto>(_admin.GetAsync(Org + $"PurchaseContract/{contract.ContractNumber}"));
        var dashboard = (await Read<QueryResult<PpDashboardItemDto>>(_admin.GetAsync(Org + "Dashboard?GroupName=APR"))).Items.Single();

        var first = read.PurchaseContractPeriods.Single(p => p.PurchaseContractPeriodId == id);
        var other = read.PurchaseContractPeriods.Single(p => p.PurchaseContractPeriodId != id);
        // Both nominations land on the first tranche: 50 purchased from the approved one and 50
        // pending from the submitted one. The other tranche has neither.
        Assert.Equal((50d, 50d), (first.PurchasedVolume, first.PendingVolume));
        Assert.Equal((0d, 0d), (other.PurchasedVolume, other.PendingVolume));
        // The dashboard reports the same purchased volume for that tranche as the contract does.
        Assert.Equal(50, dashboard.PurchaseContract!.PurchaseContractPeriods.Single(p => p.PurchaseContractPeriodId == id).PurchasedVolume);
    }

    [Fact]
    public async Task PurchaseGroupListsTheTwoUsersAddedToIt()
    {
        var (_, customerId) = await Market("GRP");
        var group = await Read<PurchaseGroupDataDto>(_admin.PostAsJsonAsync(Org + "purchaseGroup",
            new PurchaseGroupCreateDto { PurchaseGroupName = "GRP", CustomerId = customerId }));
        var me = await Read<UserDataDto>(_admin.GetAsync(Org + "me"));
        // The second user is written through the repository into the admin's org, with a login of
        // its own.
        var other = await app.Db(async repo =>
        {
            var user = new User
            {
                OrgId = me.OrgId, OrgUserName = "bea", IsActive = true,
                Login = new Login { UserIdentifier = "bea", UserName = "bea", Email = "bea@example.com", Name = "Bea Buyer", LastLogin = DateTime.UtcNow },
            };
            repo.Add(user);
            await repo.SaveChangesAsync();
            return user.UserId;
        });

        (await _admin.PostAsJsonAsync(Org + "PurchaseGroup/users", new[] { me.UserId, other }
            .Select(id => new PurchaseGroupUserDataDto { PurchaseGroupId = group.PurchaseGroupId, UserId = id }))).EnsureSuccessStatusCode();
        // Both users were posted in one request as a list of group and user pairs; this listing
        // reads them back.
        var users = await Read<QueryResult<UserItemDto>>(_admin.GetAsync(Org + $"PurchaseGroup/{group.PurchaseGroupId}/users"));

        // Both sides are sorted, because only membership is checked, not order.
        Assert.Equal(new[] { me.UserId, other }.Order(), users.Items.Select(u => u.UserId).Order());
    }

    [Fact]
    public async Task BuyOrderWithTheSmsCodeIsListedAndItsOfferAnswered()
    {
        var contract = await Agreement("BUY");
        // The same endpoint sends and checks. Empty content asks for a code to be texted, and
        // content holding a code answers whether it matches.
        var sms = new { toMobileNumber = "++610412345678", content = "" };
        Assert.True(await Read<bool>(_admin.PostAsJsonAsync(Org + "ContractNomination/sendsms", sms)));
        // Outgoing texts are written as files under the Messaging:Folder setting, in a folder per
        // org. Single requires that no other test in this class has written an SMS file there.
        var folder = Path.Combine(app.Portal.Services.GetRequiredService<IConfiguration>()["Messaging:Folder"]!, "demo");
        // The code is the last six characters of the text.
        var code = File.ReadAllText(Directory.GetFiles(folder, "*-sms-*").Single())[^6..];
        // Choosing between two fixed strings guarantees a value that differs from the real code.
        var wrong = code == "000000" ? "111111" : "000000";
        Assert.False(await Read<bool>(_admin.PostAsJsonAsync(Org + "ContractNomination/sendsms", sms with { content = wrong })));
        Assert.True(await Read<bool>(_admin.PostAsJsonAsync(Org + "ContractNomination/sendsms", sms with { content = code })));

        var nomination = await Nomination(contract);
        var list = await Read<QueryResult<ContractNominationItemDto>>(_admin.GetAsync(Org + "ContractNomination?PageNum=1&PageSize=10"));
        Assert.Contains(list.Items, n => n.NominationNumber == nomination.NominationNumber && n.NominationStatus == NominationStatusEnum.Submitted);

        var url = Org + $"ContractNomination/{nomination.NominationNumber}";
        // Offers are refused while a nomination is Submitted, as the status test shows; these two
        // moves bring it to ReviewInProgress.
        await Move(nomination, NominationStatusEnum.Acknowledged, NominationStatusEnum.ReviewInProgress);
        var offered = await Read<ContractNominationDataDto>(_admin.PostAsJsonAsync(url + "/NominationOffer",
            new[] { new NominationOfferItemDto { OfferVolume = 40, OfferPrice = 102 } }));
        // Making a counter-offer moves the nomination to SubmittedCounterOfferMade.
        Assert.Equal(NominationStatusEnum.SubmittedCounterOfferMade, offered.NominationStatusId);
        // The returned offer items are marked accepted and sent back as the answer. Select is
        // lazy, so the flag is set while the body is serialized.
        var answer = offered.NominationOfferItems.Select(o => { o.Accepted = true; return o; });
        var answered = await Read<ContractNominationDataDto>(_admin.PutAsJsonAsync(url + "/AcceptNominationOffer", answer));

        // Accepting the offer moves the nomination on to FinalOfferSubmitted.
        Assert.Equal(NominationStatusEnum.FinalOfferSubmitted, answered.NominationStatusId);
        Assert.True(answered.NominationOfferItems.Single().Accepted);
    }

    [Fact]
    public async Task BuyOrderDialogRefusesAVolumeOffTheAgreementsIncrement()
    {
        // The client dialog renders under bUnit, but its calls reach the real server with the
        // admin's token.
        var contract = await Agreement("VOL");
        var period = contract.PurchaseContractPeriods[0];
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        // The client-side service chain is built by hand. It gets its HTTP client from Clients,
        // which returns the admin client whatever name is asked for.
        ctx.Services.AddSingleton(sp => new AlsalioPortalService(new TenantConfig(), sp.GetRequiredService<NavigationManager>(),
            new BraroLio.Portal.Client.Service.PortalService(new HttpClientService(new Clients(_admin))),
            new MemoryCache(new MemoryCacheOptions()), new BraroLio.Portal.ClientSecurityService.ClientSecurityService()));
        var portal = ctx.Services.GetRequiredService<AlsalioPortalService>();
        var me = await Read<UserDataDto>(_admin.GetAsync(Org + "me"));
        // Pages expect the org context as a cascading Task of OrgService. The dialog provider is a
        // child of that value, so the dialog it shows receives the context.
        var cut = ctx.Render<CascadingValue<Task<OrgService>>>(p => p
            .Add(c => c.Value, Task.FromResult(new OrgService("demo", me, portal, new ClaimsPrincipal(), new())))
            .AddChildContent<MudDialogProvider>());
        // ShowAsync runs through InvokeAsync so it executes on the renderer's dispatcher, as
        // Blazor requires for UI work.
        await cut.InvokeAsync(() => ctx.Services.GetRequiredService<IDialogService>().ShowAsync<BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards.BuyPurchaseOrderDialog>("Buy", new DialogParameters
        {
            ["PurchaseContractPeriodId"] = period.PurchaseContractPeriodId, ["PurchaseContractCode"] = contract.ContractNumber,
            ["OrgCode"] = "demo", ["ProductPeriodCode"] = period.ProductPeriod.Code, ["RelatedNominationNumber"] = "",
        }));

        // The volume input is found by its label text. The query reruns on each call, because
        // rerenders replace elements found earlier.
        AngleSharp.Dom.IElement Volume() => cut.FindAll(".mud-input-control")
            .Single(e => e.QuerySelector("label")?.TextContent.StartsWith("Volume(MW)") == true).QuerySelector("input")!;
        cut.WaitForAssertion(() => Volume());
        // 7 is not a multiple of the agreement's increment of 10, so the dialog shows the
        // increment error; 20 is a multiple, and the error clears.
        Volume().Change("7");

        cut.WaitForAssertion(() => Assert.Contains("not in the increment", cut.Markup));
        Volume().Change("20");
        cut.WaitForAssertion(() => Assert.DoesNotContain("not in the increment", cut.Markup));
    }

    private class Clients(HttpClient client) : IHttpClientFactory
    {
        /// <summary>
        /// The name is ignored; every caller gets the same admin client.
        /// </summary>
        public HttpClient CreateClient(string name) => client;
    }

    [Fact]
    public async Task NominationHistoryShowsEachStatusMoveAndTheOfferEvent()
    {
        var contract = await Agreement("HIS");
        var nomination = await Nomination(contract);
        await Move(nomination, NominationStatusEnum.Acknowledged, NominationStatusEnum.ReviewInProgress);
        await Read<ContractNominationDataDto>(_admin.PostAsJsonAsync(Org + $"ContractNomination/{nomination.NominationNumber}/NominationOffer",
            new[] { new NominationOfferItemDto { OfferVolume = 40, OfferPrice = 102 } }));

        var read = await Read<ContractNominationDataDto>(_admin.GetAsync(Org + $"ContractNomination/{nomination.NominationNumber}"));

        // Histories are listed newest first. Reading upward from the bottom: creation, the two
        // status moves, the counter-offer event, and a final status update that comes with the
        // offer.
        Assert.Equal(["Nomination Status is updated", "Counter Offer has been submitted", "Nomination Status is updated",
            "Nomination Status is updated", "Nomination Created"], read.Histories.Select(h => h.Messsage));
        // Every entry is attributed to the admin's e-mail, the identity in the token.
        Assert.All(read.Histories, h => Assert.Equal(PortalApp.AdminEmail, h.User));
    }

    [Fact]
    public async Task NominationStatusMovesOutsideTheScreensStepsAreRefused()
    {
        var contract = await Agreement("STS");
        var nomination = await Nomination(contract);

        // Moving from Submitted straight to Accepted skips Acknowledged, so the server refuses it.
        var skip = await _admin.PutAsJsonAsync(Org + "ContractNomination/update-status",
            new UpdateNominationStatusDto { NominationNumber = nomination.NominationNumber, NewStatus = NominationStatusEnum.Accepted });
        // An offer on a nomination that is still Submitted comes before review, so it is refused
        // as well.
        var offer = await _admin.PostAsJsonAsync(Org + $"ContractNomination/{nomination.NominationNumber}/NominationOffer",
            new[] { new NominationOfferItemDto { OfferVolume = 40, OfferPrice = 102 } });

        Assert.False(skip.IsSuccessStatusCode);
        Assert.False(offer.IsSuccessStatusCode);
        // Neither refused call left a trace: the status is still Submitted and no offer items
        // exist.
        var read = await Read<ContractNominationDataDto>(_admin.GetAsync(Org + $"ContractNomination/{nomination.NominationNumber}"));
        Assert.Equal(NominationStatusEnum.Submitted, read.NominationStatusId);
        Assert.Empty(read.NominationOfferItems);
    }

    [Fact]
    public async Task TrancheIsSwappedAgainstAListedSwapContract()
    {
        var contract = await Agreement("SWP");
        // Swap contracts come from outside the portal, so one is written through the repository;
        // the lambda returns 0 only because Db needs a result.
        await app.Db(async repo =>
        {
            repo.Add(new Contract { ContractName = "SWP-NSW", OrgCode = "demo", Region = "NSW" });
            await repo.SaveChangesAsync();
            return 0;
        });
        // The contract is found again through the API listing by name, to get the id the swap must
        // refer to.
        var swapContract = (await Read<QueryResult<SwapContractItemDto>>(_admin.GetAsync(Org + "SwapContract?ContractName=SWP-NSW"))).Items.Single();
        var period = contract.PurchaseContractPeriods[0].PurchaseContractPeriodId;

        await Read<PurchaseSwapDataDto>(_admin.PostAsJsonAsync(Org + "PurchaseSwap",
            new PurchaseSwapCreateDto { PurchaseContractPeriodId = period, SwapContractId = swapContract.ContractId }));
        // Listing swaps by tranche id returns this swap with its contract's name joined in.
        var swaps = await Read<QueryResult<PurchaseSwapItemDto>>(_admin.GetAsync(Org + $"purchaseswap?PurchaseContractPeriodId={period}"));

        Assert.Equal("SWP-NSW", swaps.Items.Single().ContractName);
    }

    [Fact]
    public async Task AgreementUpdateLeavingTheIncrementOutKeepsIt()
    {
        var contract = await Agreement("INC");
        var me = await Read<UserDataDto>(_admin.GetAsync(Org + "me"));

        // The update sends the contract's unchanged products and a new margin but leaves
        // VolumeIncrement out; the stored value must survive.
        var updated = await Read<PurchaseContractDataDto>(_admin.PutAsJsonAsync(Org + $"PurchaseContract/{contract.ContractNumber}",
            new PurchaseContractUpdateDto { Products = contract.Products.Select(p => new PpProductItemDto { ProductId = p.ProductId }).ToList(), RetailMargin = 3, UpdatedBy = me.LoginId }));

        // The margin reads back as 3, and the increment is still the 10 set by Agreement.
        Assert.Equal((3m, 10), (updated.RetailMargin, updated.VolumeIncrement));
    }
}
