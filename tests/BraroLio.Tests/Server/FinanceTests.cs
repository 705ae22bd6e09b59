/*
 * Exercises the finance API against the running server (invoices, statements, payments, an
 * account's transactions, file downloads and the aged debt report) plus one account tab rendered
 * with bUnit. Most tests call Seed, which writes a fresh account with two invoices, a 100 payment
 * allocated to the first, a statement of both and the first invoice's PDF link, and returns their
 * numbers; random suffixes keep each seed apart in the shared database. A test that downloads a
 * PDF body writes it to storage first with StoreInvoicePdf. Member tests grant access through
 * OrgAdministrationTests helpers or by adding User and UserAccount rows directly, and the aged
 * debt tests insert raw rows into the billing schema instead.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Stubs.SignIn;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Tests.Server;

/// <summary>
/// Invoices, statements and payments through the server (<see cref="PortalApp"/>), over rows the billing
/// system's replication writes: one account of the demo org with two invoices, a payment allocated to
/// the first, a statement of both, and the invoice's PDF link.
/// </summary>
public class FinanceTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// The numbers and names a test asks the API with, as Seed wrote them.
    /// </summary>
    private record Seeded(string Account, string Invoice1, string Invoice2, string Payment, string Statement);

    private Task<Seeded> Seed() => app.Db(async repo =>
    {
        // Eight hex digits shared by every number in one seed, e.g. account "A1b2c3d4e" and
        // invoices "I1b2c3d4e-1" and "-2".
        var n = Guid.NewGuid().ToString("N")[..8];
        var org = await repo.Orgs.Items.SingleAsync(o => o.OrgCode == "demo");
        var account = new Account
        {
            OrgId = org.OrgId, AccountNumber = $"A{n}", Path = $"A{n}/", Active = true,
            Customer = new Customer { OrgId = org.OrgId, CustomerCode = $"C{n}", Active = true },
        };
        // Both invoices are posted and due 14 days after issue, covering the month before issue;
        // issued 2025-02-03 gives due 2025-02-17 and a period of 2025-01-03 to 2025-02-02.
        Invoice Invoice(string number, DateTime issued) => new()
        {
            OrgId = org.OrgId, Account = account, InvoiceNumber = number, InvoiceStatus = FinancialStatuses.Posted,
            IssueDate = issued, DueDate = issued.AddDays(14), PeriodFromDate = issued.AddMonths(-1), PeriodToDate = issued.AddDays(-1),
        };
        // Issue dates a month apart: only invoice2 falls in the March search, and transactions
        // list invoice2 before invoice1.
        var invoice1 = Invoice($"I{n}-1", new DateTime(2025, 2, 3));
        var invoice2 = Invoice($"I{n}-2", new DateTime(2025, 3, 3));
        var payment = new Payment
        {
            OrgId = org.OrgId, Account = account, PaymentName = $"P{n}", Amount = 100, PaymentDescription = "Direct debit",
            TransactionDateUtc = new DateTime(2025, 2, 10), EffectiveDate = new DateTime(2025, 2, 10),
        };
        // The 100 payment allocated to invoice1 matches its owed figure set below, 220 − 100 =
        // 120.
        invoice1.AllocationInvoices.Add(new Allocation { Account = account, Payment = payment, Amt = 100 });
        // The token is random per seed, so a test can find this file by name and fetch it by
        // token.
        var pdf = new PortalFile { OrgId = org.OrgId, Container = "invoices", FileName = $"{invoice1.InvoiceNumber}.pdf", DownloadToken = $"T{n}" };
        invoice1.FileLinks.Add(new FileLink { File = pdf, FileType = FileLinkType.Primary });
        var statement = new Statement
        {
            OrgId = org.OrgId, Account = account, StatementNumber = $"S{n}", TotalAmount = 350,
            IssueDate = new DateTime(2025, 3, 5), DueDate = new DateTime(2025, 3, 19), StatementStatus = FinancialStatuses.Posted,
        };
        // One statement item per invoice; the statement's TotalAmount of 350 is 220 + 130.
        statement.StatementItems.AddRange(new[] { invoice1, invoice2 }.Select(i => new StatementItem { Invoice = i, InvoiceNumber = i.InvoiceNumber }));
        // Every entity is added explicitly; the allocation, file link and statement items are
        // reached through their navigations.
        repo.AddRange(account, invoice1, invoice2, payment, statement);
        // Totals and what is still owed are the billing system's figures (private setters in Portal.Model).
        foreach (var (invoice, total, owed) in new[] { (invoice1, 220m, 120m), (invoice2, 130m, 130m) })
        {
            // Setting CurrentValue through the change tracker writes values the entity's private
            // setters keep from the test: invoice1 220 with 120 owed, invoice2 130 with all of it
            // owed.
            repo.Entry(invoice).Property(i => i.Total).CurrentValue = total;
            repo.Entry(invoice).Property(i => i.UnAllocatedAmount).CurrentValue = owed;
        }
        await repo.SaveChangesAsync(default);
        return new Seeded(account.AccountNumber, invoice1.InvoiceNumber, invoice2.InvoiceNumber, payment.PaymentName, statement.StatementNumber!);
    });

    [Fact]
    public async Task InvoicesListByIssueDateAndAnInvoiceOpensWithItsPaymentAndPdf()
    {
        var s = await Seed();
        var client = app.Admin();
        // Nothing here makes the PDFs: the billing system's file is put where its link points, in storage.
        await StoreInvoicePdf(s.Invoice1);

        // Search is by account and a March issue range, so invoice1, issued 2025-02-03, is left
        // out.
        var list = await client.GetFromJsonAsync<QueryResult<InvoiceItemDto>>(
            $"api/org/demo/Invoice?Search={s.Account}&IssueDateFromDate=2025-03-01&IssueDateToDate=2025-03-31");
        var invoice = await client.GetFromJsonAsync<InvoiceDataDto>($"api/org/demo/Invoice/{s.Invoice1}");

        Assert.Equal([s.Invoice2], list!.Items.Select(i => i.InvoiceNumber));
        // 220 and 120 are the total and owed figures Seed set on invoice1.
        Assert.Equal((s.Account, 220m, 120m), (invoice!.AccountNumber, invoice.Total, invoice.Outstanding));
        Assert.Equal(s.Payment, Assert.Single(invoice.Payments).PaymentNumber);
        var token = Assert.Single(invoice.Files, f => f.Type == FileLinkType.Download).DownloadToken;
        // The body served by the token is exactly what StoreInvoicePdf wrote.
        Assert.Equal("%PDF-1.4 invoice", await client.GetStringAsync($"api/org/demo/file/download/{token}"));
    }

    [Fact]
    public async Task AccountFinanceTabListsTheAccountsInvoicesAndPaymentsNewestFirst()
    {
        var s = await Seed();

        var transactions = await app.Admin().GetFromJsonAsync<QueryResult<TransactionItemDto>>($"api/org/demo/Account/{s.Account}/transactions");

        // Newest first by date: invoice2 (2025-03-03), the payment (2025-02-10), invoice1
        // (2025-02-03); a payment's TransactionRef is its name.
        Assert.Equal([s.Invoice2, s.Payment, s.Invoice1], transactions!.Items.Select(t => t.TransactionRef));
    }

    [Fact]
    public async Task AccountFinanceTabShowsAParentAccountsStatementWithNoDueDate()
    {
        var s = await Seed();
        var statement = await app.Db(async repo =>
        {
            var account = await repo.Accounts.Items.SingleAsync(a => a.AccountNumber == s.Account);
            // A child account under the seeded one, its path extended from the parent's, alongside
            // a parent statement that has no DueDate.
            repo.Add(new Account { OrgId = account.OrgId, AccountNumber = $"{s.Account}-1", Path = $"{account.Path}{s.Account}-1/", Active = true,
                ParentAccountId = account.AccountId, CustomerId = account.CustomerId });
            repo.Add(new Statement { OrgId = account.OrgId, Account = account, StatementNumber = $"{s.Statement}-2", IssueDate = new DateTime(2025, 4, 5), StatementStatus = FinancialStatuses.Posted });
            await repo.SaveChangesAsync(default);
            return $"{s.Statement}-2";
        });

        var transactions = await app.Admin().GetFromJsonAsync<QueryResult<TransactionItemDto>>($"api/org/demo/Account/{s.Account}/transactions");

        // As the tab turns the rows into the grid's.
        Assert.Null(transactions!.Items.Select(t => t.ToTransactionViewModel()).Single(t => t.TransactionRef == statement).DueDate);
    }

    [Fact]
    public async Task StatementsListAndAStatementOpensWithWhatItsInvoicesStillOwe()
    {
        var s = await Seed();
        var client = app.Admin();

        var list = await client.GetFromJsonAsync<QueryResult<StatementItemDto>>($"api/org/demo/Statement?Search={s.Statement}");
        var statement = await client.GetFromJsonAsync<StatementDataDto>($"api/org/demo/Statement/{s.Statement}");

        Assert.Equal(s.Statement, Assert.Single(list!.Items).StatementNumber);
        // Outstanding 250 is what the two invoices still owe, 120 + 130, against the 350 total.
        Assert.Equal((s.Account, 350m, 250m), (statement!.AccountNumber, statement.TotalAmount, statement.Outstanding));
    }

    [Fact]
    public async Task PaymentsListAndAPaymentOpens()
    {
        var s = await Seed();
        var client = app.Admin();

        var list = await client.GetFromJsonAsync<QueryResult<PaymentItemDto>>($"api/org/demo/Payment?Search={s.Account}");
        var payment = await client.GetFromJsonAsync<PaymentDataDto>($"api/org/demo/Payment/{s.Payment}");

        Assert.Equal(s.Payment, Assert.Single(list!.Items).PaymentName);
        Assert.Equal((s.Account, 100m, "Direct debit"), (payment!.AccountNumber, payment.Amount, payment.Description));
    }

    [Fact]
    public async Task AMemberSeesOnlyTheInvoicesOfAccountsAssignedToThemAndIsRefusedOthers()
    {
        var mine = await Seed();
        var other = await Seed();
        // A unique email per run, so the Login lookup below finds a single row.
        var email = $"member.{Guid.NewGuid():N}@example.com";
        var client = app.Client(email, "Mel Member");
        // Made before the Login lookup, which expects exactly one Login for this subject.
        await client.GetAsync("api/me");
        await app.Db(async repo =>
        {
            var login = await repo.Logins.Items.SingleAsync(l => l.UserIdentifier == TokenIssuer.Subject(email));
            var org = await repo.Orgs.Items.SingleAsync(o => o.OrgCode == "demo");
            var account = await repo.Accounts.Items.SingleAsync(a => a.AccountNumber == mine.Account);
            var user = new User { OrgId = org.OrgId, LoginId = login.LoginId, IsActive = true };
            // The member is linked to mine's account only; other's account gets no UserAccount
            // row.
            repo.AddRange(user, new UserAccount { User = user, AccountId = account.AccountId });
            return await repo.SaveChangesAsync(default);
        });

        var list = await client.GetFromJsonAsync<QueryResult<InvoiceItemDto>>("api/org/demo/Invoice");
        var otherStatement = await client.GetAsync($"api/org/demo/Statement/{other.Statement}");

        // Only mine's two invoices, newest first; the other seed's invoices are absent even
        // without a search filter.
        Assert.Equal([mine.Invoice2, mine.Invoice1], list!.Items.Select(i => i.InvoiceNumber));
        Assert.Equal(HttpStatusCode.Forbidden, otherStatement.StatusCode);
    }

    /// <summary>The invoice's PDF where the storage stand-in keeps it.</summary>
    private async Task StoreInvoicePdf(string invoice)
    {
        // Kept under Storage:RootPath at invoices/<invoice>.pdf, matching the "invoices" container
        // of Seed's PortalFile.
        var pdfPath = Path.Combine(app.Portal.Services.GetRequiredService<IConfiguration>()["Storage:RootPath"]!, "invoices", $"{invoice}.pdf");
        Directory.CreateDirectory(Path.GetDirectoryName(pdfPath)!);
        await File.WriteAllTextAsync(pdfPath, "%PDF-1.4 invoice");
    }

    [Fact]
    public async Task AMemberDownloadsTheInvoicesItSeesFromTheInvoicesScreen()
    {
        var mine = await Seed();
        await StoreInvoicePdf(mine.Invoice1);
        var member = await OrgAdministrationTests.MemberOf(app, mine.Account, "/org/finance");
        // As the invoices screen asks for the selected rows' PDFs.
        Task<HttpResponseMessage> Ask(string invoice) => member.PostAsJsonAsync("api/org/demo/FileDownloadRequest/transactions/download", new TransactionRequestDownloadDto
            { DownloadType = FileLinkType.Download, Items = [new() { TransactionNumber = invoice, TransactionType = AccountFinanceType.Invoice }] });

        var asked = await (await Ask(mine.Invoice1)).Content.ReadFromJsonAsync<TransactionResponseDownloadDto>();
        var status = await member.GetFromJsonAsync<FileRequestStatusModel>($"api/org/demo/FileDownloadRequest/{asked!.FileRequestId}");
        // Polls every 200 ms, at most 100 times, until the request's status carries a download
        // token.
        for (var i = 0; i < 100 && status!.DownloadToken is null; i++)
        {
            await Task.Delay(200);
            status = await member.GetFromJsonAsync<FileRequestStatusModel>($"api/org/demo/FileDownloadRequest/{asked.FileRequestId}");
        }
        var file = await member.GetAsync($"api/org/demo/file/download/{status!.DownloadToken}");

        Assert.Equal(HttpStatusCode.OK, file.StatusCode);
    }

    [Fact]
    public async Task AnInvoicePdfIsServedByItsTokenOnlyWithFinanceAccessAndInItsOwnOrg()
    {
        var s = await Seed();
        await StoreInvoicePdf(s.Invoice1);
        // The token is read from the database, since this test never asks the invoice endpoint for
        // it.
        var token = await app.Db(repo => repo.PortalFiles.Items.Where(f => f.FileName == $"{s.Invoice1}.pdf").Select(f => f.DownloadToken).SingleAsync());
        var finance = await OrgAdministrationTests.MemberOf(app, s.Account, "/org/finance");
        var accountOnly = await OrgAdministrationTests.MemberOf(app, s.Account, "/org/account");

        Assert.Equal(HttpStatusCode.OK, (await finance.GetAsync($"api/org/demo/file/download/{token}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await accountOnly.GetAsync($"api/org/demo/file/download/{token}")).StatusCode);
        // Even the admin gets NotFound when the demo token is asked for under the core org.
        Assert.Equal(HttpStatusCode.NotFound, (await app.Admin().GetAsync($"api/org/core/file/download/{token}")).StatusCode);
    }

    [Fact]
    public async Task AccountPaymentsTabListsTheAccountsTransactionsAndDownloadsThem()
    {
        var s = await Seed();
        var admin = OrgAdministrationTests.Api(app, PortalApp.AdminEmail, "Ada Admin");
        await using var ctx = OrgAdministrationTests.Screens(admin);
        // Navigating first puts the page at the account's route before the tab renders.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo($"/Org/demo/Account/{s.Account}");
        var cut = ctx.Render<BraroLio.Portal.Client.Pages.Accounts.Tabs.AccountPayments>(p => p
            .Add(c => c.OrgCode, "demo").Add(c => c.AccountNumber, s.Account).Add(c => c.PortalService, admin));

        // The tab loads its rows after rendering, so the markup is awaited for up to 10 seconds.
        cut.WaitForAssertion(() => Assert.Contains(s.Invoice2, cut.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains(s.Payment, cut.Markup);
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Download").Click();

        // The export renders nothing when done: wait for the file to be handed to the page.
        for (var tries = 0; tries < 50 && ctx.JSInterop.Invocations["downloadFileFromStream"].Count == 0; tries++) await Task.Delay(100);
        // The first argument, the file name, begins with "Payment-" and the account number.
        Assert.StartsWith($"Payment-{s.Account}-", (string)Assert.Single(ctx.JSInterop.Invocations["downloadFileFromStream"]).Arguments[0]!);
    }

    [Fact]
    public async Task AccountFinanceDownloadFindsAPaymentByTheReferenceItsListShows()
    {
        var s = await Seed();
        var admin = app.Admin();
        // As the account's finance grid asks for a selected payment: by its listed TransactionRef (the payment's name).
        var asked = await (await admin.PostAsJsonAsync($"api/org/demo/Account/{s.Account}/transactions/download", new TransactionRequestDownloadDto
            { DownloadType = FileLinkType.Download, Items = [new() { TransactionNumber = s.Payment, TransactionType = AccountFinanceType.Payment }] }))
            .Content.ReadFromJsonAsync<TransactionResponseDownloadDto>();

        // Completed shows the server found the payment by the name it was asked with.
        var done = await FileRequestTests.WhenDoneAsync(async () =>
            (await admin.GetFromJsonAsync<FileRequestStatusModel>($"api/org/demo/FileDownloadRequest/{asked!.FileRequestId}"))!);

        Assert.Equal(FileDownloadStatus.Completed, done.Status);
    }

    [Fact]
    public async Task AgedDebtReportListsTheBillingSystemsAccountsByDaysOverdue()
    {
        var n = Guid.NewGuid().ToString("N")[..8];
        string[] accounts = [$"B{n}-1", $"B{n}-2"];
        // Dates are relative to today, so the overdue counts stay the same on any run day.
        var today = DateTime.UtcNow.Date;
        // The first account's invoice fell due 40 days ago, within 31-60; the second's fell due 5
        // days ago, outside it.
        await app.Db(repo => repo.Database.ExecuteSqlAsync($"""
            INSERT INTO billing.accounts (account_number, account_name, status, balance) VALUES ({accounts[0]}, 'Late', 'Active', 250), ({accounts[1]}, 'Recent', 'Active', 80);
            INSERT INTO billing.invoices (invoice_number, account_number, issue_date, billed_from, billed_to, due_date, total)
              VALUES ({"I" + accounts[0]}, {accounts[0]}, {today.AddDays(-50)}, {today.AddDays(-80)}, {today.AddDays(-51)}, {today.AddDays(-40)}, 220),
                     ({"I" + accounts[1]}, {accounts[1]}, {today.AddDays(-10)}, {today.AddDays(-40)}, {today.AddDays(-11)}, {today.AddDays(-5)}, 80);
            """));
        // The filter travels as serialized JSON in the Where parameter, escaped below for the
        // query string.
        var where = JsonSerializer.Serialize(new ReportAgedDebtQueryDto { DayOverdue = "31-60" });

        // A large page keeps rows from other tests' accounts from pushing these two onto a later
        // page.
        var report = await app.Admin().GetFromJsonAsync<QueryResult<ReportItemDto>>(
            $"api/org/demo/report?ReportName=AgedDebt&PageSize=1000&Where={Uri.EscapeDataString(where)}");

        // Of the two seeded accounts, only the 40-days-overdue one appears in the 31-60 bucket.
        var row = Assert.Single(report!.Items.Cast<ReportAgedDebtItemDto>(), r => accounts.Contains(r.AccountNumber));
        // DaysOverdue 40 comes from the due date 40 days back; the balance, 250, is the account
        // row's and not the invoice's 220 total.
        Assert.Equal((accounts[0], "I" + accounts[0], 40, 250m), (row.AccountNumber, row.LastInvoiceNumber, row.DaysOverdue, row.AccountBalance));
    }

    /// <summary>
    /// Returns the one admin HttpClient for every name, as Clients in FileRequestTests does.
    /// </summary>
    private sealed class OneClient(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    [Fact]
    public async Task AgedDebtDownloadQueryPassesTheClientsValidationAndGetsTheRowsWithTheirSupplyAddress()
    {
        // "D" plus hex digits cut to nine characters, unique per run.
        var account = $"D{Guid.NewGuid():N}"[..9];
        await app.Db(repo => repo.Database.ExecuteSqlAsync($"""
            INSERT INTO billing.accounts (account_number, account_name, status, balance, site_address, site_suburb, site_state, site_postcode)
              VALUES ({account}, 'Depot', 'Active', 75, '12 Dock Rd', 'Pinkenba', 'QLD', '4008')
            """));
        var reports = new PortalService(new HttpClientService(new OneClient(app.Admin()))).Org["demo"].Report;

        // An empty filter list turned into a query, as the report grid builds it when no filter is
        // set.
        var report = await reports.ListAsync(new List<AlsalioGridPageFilterItemViewModel>().ToAgedDebtQueryDto("AgedDebt"));

        var row = report.Items.Cast<ReportAgedDebtItemDto>().Single(r => r.AccountNumber == account).ToAgedDebtReportViewModel();
        // The supply address joins street, suburb, then state and postcode with no comma between
        // those two.
        Assert.Equal(("Depot", "12 Dock Rd, Pinkenba, QLD 4008"), (row.AccountName, row.SupplyAddress));
    }
}
