/*
 * Runs the Taldaza network-invoice jobs of org demo against the shared PortalApp server. Calls go
 * through ITaldazaService objects built over the admin's HttpClient, and three tests render pages
 * with bunit. Most tests start from Loaded, which creates a distributor with a random code and ABN
 * and uploads a file of two invoices for it, so each test has invoices of its own in the shared
 * database. Later steps follow that data: invoices and their lines feed disputes, remittances and
 * reconciliation, and each result is read back through the same client services.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Bunit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using BraroLio.Common.Services;
using BraroLio.Taldaza.ClientService;
using BraroLio.Taldaza.FrontEnd.Pages.HomePage.ViewModels;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Tests.Server;

/// <summary>
/// The Taldaza jobs as Taldaza.FrontEnd's screens run them: its client services over the signed-in server, answered by
/// the Taldaza stand-in.
/// </summary>
public class TaldazaTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// Hands back the one client it was built with, whatever name is asked for.
    /// </summary>
    private sealed class OneClient(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    /// <summary>
    /// A service for org demo, over the admin client.
    /// </summary>
    private ITaldazaService Taldaza() =>
        new TaldazaClientServiceFactory(new HttpClientService(new OneClient(app.Admin()))).CreateService("demo");

    /// <summary>A bunit context for the invoice details screen over the server, signed in as the admin.</summary>
    private BunitContext InvoiceScreen() => OrgAdministrationTests.Screens(OrgAdministrationTests.Api(app, PortalApp.AdminEmail, "Ada Admin"), services =>
        services.AddSingleton<ITaldazaServiceFactory>(new TaldazaClientServiceFactory(new HttpClientService(new OneClient(app.Admin())))));

    /// <summary>
    /// File data is sent as Base64 of the UTF-8 text.
    /// </summary>
    private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    /// <summary>A network-invoice file of two invoices (NSW layout) for the ABN.</summary>
    private static string Csv(string abn, string key, string nmi) => $"""
        010,HEADER
        020,{key}-1,{nmi},7,2026-11-05,2026-12-05,Net,{abn},Demo Energy,98765432109,Tax Invoice,150.00,15.00,165.00,Y
        100,{key}-1,1,,2026-11-05,N,,{nmi},7,EA010,1,2026-10-01,2026-10-31,PEAK,A,Energy peak,1000,KWH,0.1,100.00,10.00,Y
        100,{key}-1,2,,2026-11-05,N,,{nmi},7,NAC01,1,2026-10-01,2026-10-31,,A,Network access charge,31,DAY,1.6129,50.00,5.00,Y
        020,{key}-2,{nmi}9,5,2026-11-06,2026-12-06,Net,{abn},Demo Energy,98765432109,Tax Invoice,80.00,8.00,88.00,Y
        100,{key}-2,1,,2026-11-06,N,,{nmi}9,5,EA010,1,2026-10-01,2026-10-31,PEAK,A,Energy peak,800,KWH,0.1,80.00,8.00,Y
        011,FOOTER
        """;

    /// <summary>A new distributor and a file of its two invoices, loaded; the first invoice's number.</summary>
    private async Task<(DistributorDataDto Distributor, string Invoice, string Nmi)> Loaded(ITaldazaService taldaza)
    {
        // The random key feeds the distributor code and the invoice numbers, and its digits feed
        // the ABN and NMI below.
        var key = Guid.NewGuid().ToString("N")[..8];
        // Each hex character becomes a digit by its char code mod 10 ('a' is 97, giving 7; '3' is
        // 51, giving 1). Appending "123" gives an 11-digit ABN.
        var abn = string.Concat(key.Select(c => (char)('0' + c % 10))) + "123";
        // The NMI is "61" plus the ABN's first eight digits. The file's second invoice uses this
        // NMI with "9" appended.
        var nmi = "61" + abn[..8];
        var distributor = await taldaza.Distributor.CreateAsync(new DistributorCreateDto
        {
            DistributorCode = "D" + key[..6], Name = "Net " + key, Abn = abn, Description = "Network", JurisdictionId = eTaldazaJurisdictionCode.NSW,
        });
        // The file holds key-1 (two lines, 150 plus 15 GST, 165 in all) and key-2 (one line, 80
        // plus 8, 88 in all), both for this ABN.
        await taldaza.TaldazaFile.CreateAsync(new TaldazaFileUploadDto { FileName = $"{key}.csv", FileData = Base64(Csv(abn, key, nmi)) });
        // Returns the first invoice's number, key-1, which most tests open.
        return (distributor, $"{key}-1", nmi);
    }

    [Fact]
    public async Task DistributorsAreCreatedListedAndUpdated()
    {
        var taldaza = Taldaza();
        var first = await taldaza.Distributor.CreateAsync(new DistributorCreateDto
            { DistributorCode = "ALPHA", Name = "Alpha", Abn = "11111111111", Description = "A", JurisdictionId = eTaldazaJurisdictionCode.NSW });
        await taldaza.Distributor.CreateAsync(new DistributorCreateDto
            { DistributorCode = "BETA", Name = "Beta", Abn = "22222222222", Description = "B", JurisdictionId = eTaldazaJurisdictionCode.VIC });

        // The update sends only the id and the new name.
        await taldaza.Distributor[first.DistributorId].UpdateAsync(new DistributorUpdateDto { DistributorId = first.DistributorId, Name = "Alpha Grid" });

        var codes = (await taldaza.Distributor.ListAsync(new DistributorQueryDto())).Items.Select(d => d.DistributorCode).ToList();
        Assert.Contains("ALPHA", codes);
        Assert.Contains("BETA", codes);
        Assert.Equal("Alpha Grid", (await taldaza.Distributor[first.DistributorId].DataAsync()).Name);
    }

    [Fact]
    public async Task ADistributorsTransactionFlagsAreAnsweredAsStored()
    {
        var taldaza = Taldaza();
        var created = await taldaza.Distributor.CreateAsync(new DistributorCreateDto
            { DistributorCode = "GAMMA", Name = "Gamma", Abn = "33333333333", Description = "G", JurisdictionId = eTaldazaJurisdictionCode.NSW,
              AllowOutboundTransaction = true, TransactionPreApprovalRequired = true });

        var data = await taldaza.Distributor[created.DistributorId].DataAsync();
        // Both flags set on create must come back true.
        Assert.Equal((true, true), (data.AllowOutboundTransaction, data.TransactionPreApprovalRequired));
    }

    [Fact]
    public async Task UploadedFileBecomesInvoicesShownOnTheHomeTheListAndTheDetail()
    {
        var taldaza = Taldaza();
        var (distributor, invoice, nmi) = await Loaded(taldaza);

        // The file is found by searching for invoice[..8], which is the key and also the file's
        // name without ".csv".
        var file = (await taldaza.TaldazaFile.ListAsync(new TaldazaFileQueryDto { Search = invoice[..8] })).Items.Single();
        var invoices = await taldaza.InvoiceSummary.ListAsync(new InvoiceSummaryQueryDto { Distributor = distributor.DistributorCode });
        var detail = await taldaza.InvoiceSummary[invoice].DataAsync();
        // The org's home summary, matched by the distributor's code, which is what DistributorName
        // holds here.
        var home = (await taldaza.InvoiceSummary.GetOrgInvoiceSummary()).Single(s => s.DistributorName == distributor.DistributorCode);

        // The file is typed INVOICE and counts its two invoice records.
        Assert.Equal(("INVOICE", 2), (file.FileType, file.InvoiceRecordCount));
        Assert.Equal(2, invoices.TotalCount);
        // 165.00 is the first invoice's 150 plus 15 GST.
        Assert.Equal((nmi, distributor.DistributorCode, 165.00m), (detail.Nmi, detail.DistributorCode, detail.AmountInclGst));
        // Lines keep the file's order: the energy line in KWH, then the access charge in DAY.
        Assert.Equal(["KWH", "DAY"], detail.LineItems.Select(l => l.Uom));
        Assert.Equal([(file.FileId, file.DownloadUrl)], detail.RelatedFiles.Select(f => (f.FileId, f.DownloadUrl)));
        // Both invoices are due, 165 + 88 = 253. The next due date is the first invoice's, the
        // earlier of the two.
        Assert.Equal((2, 253.00m, new DateOnly(2026, 12, 5)), (home.InvoicesDue, home.DueAmount, home.NextDueDate));
    }

    [Fact]
    public async Task HomeCardLinksToItsDistributorsInvoices()
    {
        var taldaza = Taldaza();
        var (distributor, _, _) = await Loaded(taldaza);
        // Only the name is copied into the summaries passed to the home view model.
        var summaries = (await taldaza.InvoiceSummary.GetOrgInvoiceSummary()).Select(s => new DistributorSummary { DistributorName = s.DistributorName }).ToList();

        // The card's URL ends in the distributor's code. Its last segment is fed back as the list
        // filter, as following the link would do.
        var link = new HomeViewModel("demo", summaries).DistributorDetails.Select(c => c.Url).Single(u => u.EndsWith("/" + distributor.DistributorCode));
        var invoices = await taldaza.InvoiceSummary.ListAsync(new InvoiceSummaryQueryDto { Distributor = link.Split('/')[^1] });

        Assert.Equal(2, invoices.TotalCount);
    }

    [Fact]
    public async Task FileWhoseDistributorAbnIsUnknownIsRefused()
    {
        // Posted raw so the refusal's status and body can be read. The ABN in this file matches no
        // distributor.
        var response = await app.Admin().PostAsJsonAsync("api/org/demo/taldaza/file/upload",
            new TaldazaFileUploadDto { FileName = "x.csv", FileData = Base64(Csv("99999999998", "UNKNOWN", "6100000000")) });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The error text names the unknown ABN.
        Assert.Contains("99999999998", await response.Content.ReadAsStringAsync());
        // Nothing from the refused file was stored.
        Assert.Equal(0, (await Taldaza().InvoiceSummary.ListAsync(new InvoiceSummaryQueryDto { Search = "UNKNOWN" })).TotalCount);
    }

    [Fact]
    public async Task DisputedLineIsListedWithItsInvoiceAndItsStatusChanges()
    {
        var taldaza = Taldaza();
        var (_, invoice, _) = await Loaded(taldaza);
        // Line "2" is the network access charge: 50 plus 5 GST.
        var line = (await taldaza.InvoiceSummary[invoice].DataAsync()).LineItems.Single(l => l.LineIdentifier == "2");
        // Any known dispute code will do, so the first one is taken.
        var code = (await taldaza.Dispute.GetDisputeCodes()).First().Code;

        var dispute = await taldaza.Dispute.CreateAsync(new DisputeDetailCreateDto { InvoiceLineItemId = line.InvoiceLineId, ReasonCode = code });
        var summary = (await taldaza.Dispute.SummaryListAsync(new DisputeSummaryQueryDto { Search = invoice })).Items.Single();
        // Status changes are sent as a map from dispute id to new status.
        await taldaza.Dispute.UpdateDisputeDetailStatus(new() { [dispute.DisputeDetailId] = eDisputeDetailStatus.Rejected });
        var after = (await taldaza.Dispute.ListAsync(new DisputeDetailQueryDto { InvoiceId = summary.InvoiceSummaryId })).Items.Single();

        // The summary shows the disputed line's 50 + 5 = 55 together with its reason code.
        Assert.Equal((55.00m, code), (summary.DisputeAmountIncGst, summary.ReasonCodes));
        Assert.Equal(eDisputeDetailStatus.REJECTED, after.StatusCode);
        // A rejected dispute no longer counts toward the invoice's disputed amount.
        Assert.Equal(0m, (await taldaza.InvoiceSummary[invoice].DataAsync()).DisputeAmountInclGst);
    }

    [Fact]
    public async Task RaisedDisputeIsSentAndCanBeCancelled()
    {
        var taldaza = Taldaza();
        var (_, invoice, _) = await Loaded(taldaza);
        var data = await taldaza.InvoiceSummary[invoice].DataAsync();
        var query = new DisputeDetailQueryDto { InvoiceId = data.InvoiceSummaryId };

        // The bulk create raises one dispute per line, so key-1 gets two.
        await taldaza.Dispute.CreateAsync(new DisputeDetailBulkCreateDto { InvoiceLineItemIds = data.LineItems.Select(l => l.InvoiceLineId).ToList(), ReasonCode = "RATE" });
        var raised = (await taldaza.Dispute.ListAsync(query)).Items;
        // Deleting both raised disputes must leave the invoice with none.
        await taldaza.Dispute.DeleteDisputes(raised.Select(d => d.DisputeDetailId).ToList());

        Assert.Equal([eDisputeDetailStatus.Raised, eDisputeDetailStatus.Raised], raised.Select(d => d.StatusCode));
        Assert.Empty((await taldaza.Dispute.ListAsync(query)).Items);
    }

    [Fact]
    public async Task CancellingTickedDisputesOnTheDisputesScreenClearsTheTicks()
    {
        var taldaza = Taldaza();
        var (_, invoice, _) = await Loaded(taldaza);
        var line = (await taldaza.InvoiceSummary[invoice].DataAsync()).LineItems.First();
        var dispute = await taldaza.Dispute.CreateAsync(new DisputeDetailCreateDto { InvoiceLineItemId = line.InvoiceLineId, ReasonCode = "RATE" });
        // The dispute's status is set to Cancelled before the screen opens.
        await taldaza.Dispute.UpdateDisputeDetailStatus(new() { [dispute.DisputeDetailId] = eDisputeDetailStatus.Cancelled });
        await using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddMudServices();
        ctx.Services.AddSingleton<ITaldazaServiceFactory>(new TaldazaClientServiceFactory(new HttpClientService(new OneClient(app.Admin()))));
        // The popover and dialog providers host MudBlazor's popups. The confirm dialog's buttons
        // are found through the dialog provider's own render.
        ctx.Render<MudPopoverProvider>();
        var dialogs = ctx.Render<MudDialogProvider>();
        var cut = ctx.Render<BraroLio.Taldaza.FrontEnd.Pages.DisputePage.DisputesPage>(p => p.Add(c => c.OrgCode, "demo"));
        // Returns the first button whose trimmed text matches, or null, so that a missing button
        // can be asserted.
        static AngleSharp.Dom.IElement? Button(IEnumerable<AngleSharp.Dom.IElement> buttons, string text) => buttons.FirstOrDefault(b => b.TextContent.Trim() == text);

        cut.WaitForAssertion(() => cut.FindAll("tr").Single(r => r.TextContent.Contains(invoice)), TimeSpan.FromSeconds(10));
        // Ticking the row's checkbox is expected to bring up the Cancel Dispute button.
        cut.FindAll("tr").Single(r => r.TextContent.Contains(invoice)).QuerySelector("input[type=checkbox]")!.Change(true);
        cut.WaitForAssertion(() => Assert.NotNull(Button(cut.FindAll("button"), "Cancel Dispute")));
        Button(cut.FindAll("button"), "Cancel Dispute")!.Click();
        dialogs.WaitForAssertion(() => Assert.NotNull(Button(dialogs.FindAll("button"), "Delete")));
        // Confirming in the dialog removes the ticked dispute.
        Button(dialogs.FindAll("button"), "Delete")!.Click();

        // Once the row is gone, no tick remains, so the Cancel Dispute button must be gone as
        // well.
        cut.WaitForAssertion(() => Assert.DoesNotContain(cut.FindAll("tr"), r => r.TextContent.Contains(invoice)), TimeSpan.FromSeconds(10));
        Assert.Null(Button(cut.FindAll("button"), "Cancel Dispute"));
    }

    [Fact]
    public async Task RemittanceIsDraftedCommittedAndPrinted()
    {
        var taldaza = Taldaza();
        var (distributor, invoice, _) = await Loaded(taldaza);
        // The draft allocates the distributor's invoices due up to the given date; here that is
        // both invoices, 165 and 88.
        var drafts = await taldaza.RemittanceDetailSummary.GenerateRemittanceDraftAsync(distributor.DistributorId, new DateTime(2026, 12, 31));
        var reference = "PAY-" + invoice;

        // Allocations copy the draft amounts, so the total paid is their sum, 253.
        var created = await taldaza.RemittanceDetailSummary.CreateAsync(new RemittanceDetailSummaryCreateDto
        {
            DistributorId = distributor.DistributorId, PaymentDate = new DateOnly(2026, 12, 20), PaymentReference = reference,
            TotalAmountPaidIclGst = drafts.Sum(d => d.AmountAllocatedIclGst),
            InvoiceAllocations = drafts.Select(d => new RemittanceInvoiceAllocationDto
            {
                InvoiceSummaryId = d.InvoiceSummaryId, AmountPaidExclGst = d.AmountAllocatedExclGst,
                AmountPaidGst = d.AmountAllocatedGst, AmountPaidInclGst = d.AmountAllocatedIclGst,
            }).ToList(),
        });
        // Committing is expected to mark the remittance Committed and the invoices Paid.
        await taldaza.RemittanceDetailSummary.CommitBulkRemittance([created.RemittanceSummaryId]);
        var print = await taldaza.RemittanceDetailSummary.PrintAsync(reference);

        Assert.Equal(2, drafts.Count);
        Assert.Equal((eRemittanceSummaryStatus.Committed, 253.00m, 253.00m, distributor.Abn),
            (print.Status, print.InvoiceAmountIclGst, print.TotalAmountPaidIclGst, print.DistributorAbn));
        Assert.Equal(eTaldazaInvoiceStatus.Paid, (await taldaza.InvoiceSummary[invoice].DataAsync()).InvoiceSummaryStatusId);
        // Once the invoices are paid, none is left to draft.
        Assert.Empty(await taldaza.RemittanceDetailSummary.GenerateRemittanceDraftAsync(distributor.DistributorId, new DateTime(2026, 12, 31)));
    }

    [Fact]
    public async Task InvoiceDetailsOpenedAfterAPaidInvoiceAndAFailedLoadShowNeitherTheirRemittanceNorTheError()
    {
        var taldaza = Taldaza();
        var (distributor, invoice, _) = await Loaded(taldaza);
        // Read only to pay exactly the first invoice's amount including GST.
        var paid = await taldaza.InvoiceSummary[invoice].DataAsync();
        // A remittance for the first invoice only, left uncommitted.
        await taldaza.RemittanceDetailSummary.CreateAsync(new RemittanceDetailSummaryCreateDto
        {
            DistributorId = distributor.DistributorId, PaymentDate = new DateOnly(2026, 12, 20), PaymentReference = "PAY-" + invoice,
            TotalAmountPaidIclGst = paid.AmountInclGst,
            InvoiceAllocations = [new RemittanceInvoiceAllocationDto { InvoiceSummaryId = paid.InvoiceSummaryId, AmountPaidInclGst = paid.AmountInclGst }],
        });
        await using var ctx = InvoiceScreen();
        // Opens the Remittance tab of the invoice that has a remittance.
        var cut = ctx.Render<BraroLio.Taldaza.FrontEnd.Pages.TaldazaInvoiceDetailsPage>(p => p
            .Add(c => c.OrgCode, "demo").Add(c => c.InvoiceNumber, invoice).Add(c => c.TabName, "Remittance"));
        bool ErrorShown() => cut.FindComponent<BraroLio.Portal.Controls.GeneralControls.AlsalioErrorMessage>().Instance.Visible;
        cut.WaitForAssertion(() => Assert.Contains("PAY-" + invoice, cut.Markup), TimeSpan.FromSeconds(10));

        // An unknown number makes the load fail and shows the error.
        cut.Render(p => p.Add(c => c.InvoiceNumber, "NONE-" + invoice));
        cut.WaitForAssertion(() => Assert.True(ErrorShown()), TimeSpan.FromSeconds(10));
        // key-2 has no remittance. The page must drop the earlier invoice's remittance and the
        // error, and show its empty-state text.
        cut.Render(p => p.Add(c => c.InvoiceNumber, invoice[..^1] + "2"));

        cut.WaitForAssertion(() => Assert.Contains("No remittance advice issued.", cut.Markup), TimeSpan.FromSeconds(10));
        Assert.DoesNotContain("PAY-" + invoice, cut.Markup);
        Assert.False(ErrorShown());
    }

    [Fact]
    public async Task InvoiceDetailsOfAnUnknownInvoiceShowTheLoadError()
    {
        await using var ctx = InvoiceScreen();
        // A random "NONE-" number matches no invoice.
        var cut = ctx.Render<BraroLio.Taldaza.FrontEnd.Pages.TaldazaInvoiceDetailsPage>(p => p
            .Add(c => c.OrgCode, "demo").Add(c => c.InvoiceNumber, "NONE-" + Guid.NewGuid().ToString("N")[..8]).Add(c => c.TabName, "Details"));

        cut.WaitForAssertion(() => Assert.True(cut.FindComponent<BraroLio.Portal.Controls.GeneralControls.AlsalioErrorMessage>().Instance.Visible), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task ReconciliationMatchesTheInvoiceLinesAgainstTheBillingLinesAndItsSqlServerStepAnswersItsConnectionError()
    {
        var taldaza = Taldaza();
        var (distributor, invoice, nmi) = await Loaded(taldaza);
        // The billing system's invoice of the NMI, as its replication writes it: energy as charged, access at another rate.
        await app.Db(repo => repo.Database.ExecuteSqlAsync($"""
            INSERT INTO "Customer" ("CustomerId","OrgId","Active","ExternalIntIdRef") VALUES (9101,1,true,9101);
            INSERT INTO "Account" ("AccountId","OrgId","CustomerId","Active","ActualStartDate","ActualEndDate") VALUES (9101,1,9101,true,'2020-01-01','2099-01-01');
            INSERT INTO "Invoice" ("InvoiceId","InvoiceTypeId","InvoiceStatus","AccountId","OrgId","IsVoided","IsPaid","PeriodFromDate","PeriodToDate","PeriodDays","IssueDate","DueDate","PreviousBalance","ReceivedAmount","OpeningBalance","SubTotal","TotalTax","TotalDiscount","Total","ClosingBalance","AllocatedAmount","UnAllocatedAmount","CreatedTimestamp","UpdatedTimestamp","InvoiceNumber","SiteRef")
            VALUES (9101,1,1,9101,1,false,false,'2026-10-01','2026-10-31',31,'2026-11-10','2026-12-10',0,0,0,146.5,14.65,0,161.15,161.15,0,0,now(),now(),'B-9101',{nmi});
            INSERT INTO "InvoiceLineItem" ("InvoiceLineItemId","BillItemTouId","BillItemSourceId","BillItemChargeTypeId","InvoiceId","LineNum","FromDate","ToDate","MeasuredQty","Qty","ProRationAdj","Losses","Rate","MoneyConversion","BillItem","Total","Tax","TotalWithTax","Value","ProductOrTariffCode","ItemCode","BillText","Uom","RateUom","Category")
            VALUES (9101,0,0,0,9101,1,'2026-10-01','2026-10-31',1000,1000,0,0,0.1,1,true,100,10,110,100,'EA010','NETE','Energy','KWH','$/KWH','Network Charges'),
                   (9102,0,0,0,9101,2,'2026-10-01','2026-10-31',31,31,0,0,1.5,1,true,46.5,4.65,51.15,46.5,'NAC01','NETF','Access','DAY','$/DAY','Network Charges');
            """));

        // Reconciliation results for the first invoice's lines.
        var lines = (await taldaza.ReconciliationResult.ListAsync(new ReconciliationResultQueryDto { Search = invoice })).Items;
        var unreconciled = (await taldaza.ReconciliationResult.ListGroupedAsync(new ReconciliationResultQueryDto
            { DistributorCode = distributor.DistributorCode, ReconMethod = eReconciliationMethod.Unreconciled })).Items;
        var timeSeries = await app.Admin().GetAsync($"api/org/demo/taldaza/reconciliation/timeseries?Distributor={distributor.DistributorCode}");

        // Energy, 100 against 100, is matched by tariff with no difference. Access, 50 against
        // 46.5, differs by 3.5 and is matched by quantity. Each result is paired with its billing
        // line item.
        Assert.Equal([(eReconciliationMethod.Tariff, 0m, 9101), (eReconciliationMethod.Qty, 3.5m, 9102)],
            lines.Select(l => (l.ReconciliationMethod, l.Diff, l.BillingInvoiceLineItemId ?? 0)));
        // Only the second invoice, on the NMI with "9" appended, has no billing invoice, so it
        // stays unreconciled.
        Assert.Equal([nmi + "9"], unreconciled.Select(g => g.Nmi));
        // The time-series request is expected to fail with status 500.
        Assert.Equal(HttpStatusCode.InternalServerError, timeSeries.StatusCode);
    }
}
