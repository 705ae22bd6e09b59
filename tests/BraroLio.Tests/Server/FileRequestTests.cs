/*
 * Drives file download requests end to end against the running server, mostly through the portal's
 * client service stack and partly over raw HTTP, and checks the status each request reaches and
 * the file it yields. Each test seeds a fresh account with 96 half-hour reads over two days
 * through AccountWithReadsAsync, creates a request, then polls with WhenDoneAsync until the status
 * leaves the pending states. The server works requests after they are created, so a test must poll
 * rather than expect the final status at once. All tests share the class fixture's server and
 * database, which is why every seeded account number is random.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Tests.Server;

/// <summary>
/// File requests as the portal's screens make them (Portal.Client.Service's client over the real server): the server's
/// job stand-in works each request through Portal.Service's MasterService while the client watches its status.
/// </summary>
public class FileRequestTests(PortalApp app) : IClassFixture<PortalApp>
{
    /// <summary>
    /// First of the two seeded read days; tests ask for Day1 to Day1.AddDays(1), 2025-03-01 to
    /// 2025-03-02, which the NEM12 records and the DetailUsage file name below depend on.
    /// </summary>
    private static readonly DateTime Day1 = new(2025, 3, 1);

    /// <summary>
    /// Returns the same admin HttpClient whatever name is asked for, so the PortalService stack
    /// always reaches the in-process server as admin.
    /// </summary>
    private class Clients(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    /// <summary>
    /// Builds a new client stack, with a new admin HttpClient, on every access and selects the
    /// "demo" org, so calls go the way the screens' calls go.
    /// </summary>
    private IOrgInstance Demo => new PortalService(new HttpClientService(new Clients(app.Admin()))).Org["demo"];

    /// <summary>An account (its own hierarchy path) with 30-minute reads valued 0..47 on two days.</summary>
    private async Task<Account> AccountWithReadsAsync() => await app.Db(async repo =>
    {
        // "A" plus 32 hex digits cut to 10 characters, e.g. "A3f9c2b71d"; reused as customer code,
        // path and, after "NMI", site code, so each seed's rows stay apart.
        var number = $"A{Guid.NewGuid():N}"[..10];
        // SingleAsync throws unless exactly one demo org exists in the fixture's data.
        var org = await repo.Orgs.Items.SingleAsync(o => o.OrgCode == "demo");
        var account = new Account
        {
            OrgId = org.OrgId, AccountNumber = number, SiteCode = "NMI" + number, Path = "/" + number, AccountStatus = "Active",
            Active = true, ActualStartDate = new DateTime(2020, 1, 1), ActualEndDate = new DateTime(2099, 12, 31),
            Customer = new Customer { OrgId = org.OrgId, CustomerCode = number, CustomerName = "Harbour Bakery", Active = true },
        };
        repo.Add(account);
        // The resources the download routes ask for (an admin makes them on the resources screen).
        foreach (var resource in new[] { "/org/usage", "/org/finance" })
            if (!await repo.Resources.Items.AnyAsync(r => r.ResourceName == resource))
                repo.Add(new Resource { ResourceName = resource });
        // Saving before the read inserts is needed because the raw SQL below uses the generated
        // account.AccountId; the resource loop's AnyAsync check adds each resource at most once
        // across seeds.
        await repo.SaveChangesAsync();
        // Two days × 48 periods gives 96 rows; period p reads at p × 30 minutes past midnight
        // (period 47 at 23:30) with value p, so each day's values run 0..47. The braced values in
        // the interpolated SQL go to ExecuteSqlAsync as parameters.
        for (var day = Day1; day <= Day1.AddDays(1); day = day.AddDays(1))
            for (var period = 0; period < 48; period++)
                await repo.Database.ExecuteSqlAsync($@"INSERT INTO ""MeterRead"" (""AccountId"", ""SiteCode"", ""Channel"", ""ChannelType"", ""SerialNumber"", ""RegisterId"", ""ReadDate"", ""ReadTime"", ""ReadType"", ""Interval"", ""ReadValue"", ""ReadQuality"", ""Uom"", ""ReadMethod"", ""ReadReason"", ""Tou"")
                    VALUES ({account.AccountId}, {account.SiteCode}, 'E1', 0, 'MTR01', 'E1', {day}, {new TimeOnly(0, 0).AddMinutes(30 * period)}, 1, 30, {(decimal)period}, 0, 'KWH', 0, 0, 0)");
        return account;
    });

    /// <summary>
    /// Reads the status, then re-reads every 200 ms while it is in PendingList, at most 100 retries
    /// (about 20 seconds); it returns the last status even if still pending, so callers assert the
    /// status themselves. FinanceTests uses it too.
    /// </summary>
    internal static async Task<FileRequestStatusModel> WhenDoneAsync(Func<Task<FileRequestStatusModel>> status)
    {
        var result = await status();
        for (var i = 0; i < 100 && FileDownloadStatusExtensions.PendingList.Contains(result.Status); i++)
        {
            await Task.Delay(200);
            result = await status();
        }
        return result;
    }

    [Fact]
    public async Task AMemberRequestsTheFilesOfItsOwnAccountOnly()
    {
        var (mine, other) = (await AccountWithReadsAsync(), await AccountWithReadsAsync());
        var member = await OrgAdministrationTests.MemberOf(app, mine.AccountNumber!, "/org/usage");
        // The same body is posted for both accounts, so only the account number in the route
        // differs between the two calls.
        var request = new FileDownloadRequestCreateDto { FromDate = Day1, ToDate = Day1.AddDays(1), ValidateOnly = true };

        var own = await member.PostAsJsonAsync($"api/org/demo/Account/{mine.AccountNumber}/FileDownLoadRequest/Nem12", request);
        var others = await member.PostAsJsonAsync($"api/org/demo/Account/{other.AccountNumber}/FileDownLoadRequest/Nem12", request);

        Assert.Equal(HttpStatusCode.OK, own.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, others.StatusCode);
    }

    [Fact]
    public async Task AccountMeterDataRequestGoesFromPendingToCompletedAndDownloadsTheNem12File()
    {
        var account = await AccountWithReadsAsync();
        var payload = new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>
        {
            AccountNumber = account.AccountNumber!, RequestType = FileRequestType.Nem12,
            Request = new FileDownloadRequestCreateDto { FromDate = Day1, ToDate = Day1.AddDays(1) },
        };

        var created = await Demo.Account.CreateFileRequestAsync(payload);
        // GetFileRequestById takes the id from the payload, so the created id must be copied in
        // before any status read.
        payload.FileDownloadRequestId = created.FileDownloadRequestId;
        // Read straight after creation, before the server has worked it, so it is expected to
        // still be Pending.
        var pending = await Demo.Account.GetFileRequestById(payload);
        var done = await WhenDoneAsync(() => Demo.Account.GetFileRequestById(payload));

        Assert.True(created.ValidRequest);
        Assert.Equal(FileDownloadStatus.Pending, pending.Status);
        Assert.Equal(FileDownloadStatus.Completed, done.Status);
        // The completed status's DownloadToken fetches a zip holding exactly one entry, the CSV.
        using var zip = new ZipArchive(await Demo.Account.DownloadFileRequest(done.DownloadToken));
        var csv = await new StreamReader(Assert.Single(zip.Entries).Open()).ReadToEndAsync();
        Assert.StartsWith($"100,NEM12,", csv);
        // The site code is "NMI" plus lowercase hex, so the expected 200 record upper-cases it.
        Assert.Contains($"200,{account.SiteCode!.ToUpper()},E1,E1,E1,E1,MTR01,KWH,30,", csv);
        // The 300 record for 2025-03-01 lists the 48 seeded values 0..47 in period order, then the
        // "A" quality flag.
        Assert.Contains($"300,20250301,{string.Join(",", Enumerable.Range(0, 48))},A,0,", csv);
        Assert.Contains("300,20250302,", csv);
    }

    [Fact]
    public async Task DetailedUsageRequestOfTheDataTabReachesItsProviderAndCompletesWithoutIntervalMeterData()
    {
        var account = await AccountWithReadsAsync();
        var request = new DetailUsageDownloadModel { FromDate = Day1, ToDate = Day1.AddDays(1), ResolutionSize = 30, Values = "Consumption (E)" };

        var created = await Demo.Account.GetDetailUsageCsv(new() { AccountNumber = account.AccountNumber!, Request = request });
        var done = await WhenDoneAsync(() => Demo.Account.GetFileRequestById(new() { AccountNumber = account.AccountNumber!, FileDownloadRequestId = created.FileDownloadRequestId }));

        // The provider estimates a minute a month; its one monthly part reads IntervalMeterData (SQL Server, not here).
        Assert.Equal((true, 60), (created.ValidRequest, created.TimeEstimatedSeconds));
        // The file name joins the account number with the from and to dates as yyyyMMdd.
        Assert.Equal((FileDownloadStatus.Completed, $"DetailUsage_{account.AccountNumber}_20250301_20250302.csv"), (done.Status, done.FileName));
    }

    [Fact]
    public async Task AccountRequestWithAnEmptyDateRangeIsRefusedAndNeverWorked()
    {
        var account = await AccountWithReadsAsync();
        var payload = new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>
        {
            AccountNumber = account.AccountNumber!, RequestType = FileRequestType.Nem12, Request = new FileDownloadRequestCreateDto(),
        };

        var created = await Demo.Account.CreateFileRequestAsync(payload);
        // Leaves the server time to pick the request up if it ever would, so the checks after it
        // show it was never worked.
        await Task.Delay(3000);
        payload.FileDownloadRequestId = created.FileDownloadRequestId;

        Assert.False(created.ValidRequest);
        Assert.Equal("Date range is invalid", created.ErrorMessage);
        Assert.Equal(FileDownloadStatus.Failed, (await Demo.Account.GetFileRequestById(payload)).Status);
        // SingleAsync needs exactly one download row for the request; a null OrchestrationId shows
        // no work was started for it.
        Assert.Null(await app.Db(repo => repo.FileRequestDownloads.Items.Where(r => r.FileRequestId == created.FileDownloadRequestId).Select(r => r.OrchestrationId).SingleAsync()));
    }

    [Fact]
    public async Task OrgRequestsListShowsABulkTransactionDownloadCompletedWithItsFileAndOneCancelled()
    {
        var account = await AccountWithReadsAsync();
        var root = app.Portal.Services.GetRequiredService<IConfiguration>()["Storage:RootPath"]!;
        Directory.CreateDirectory(Path.Combine(root, "demo", "invoices"));
        // Written under Storage:RootPath at demo/invoices/<account>.pdf, matching the Container
        // and Location of the PortalFile below.
        await File.WriteAllTextAsync(Path.Combine(root, "demo", "invoices", $"{account.AccountNumber}.pdf"), "%PDF invoice");
        await app.Db(async repo =>
        {
            // The account number doubles as DownloadToken, unique per seed.
            var file = new PortalFile { OrgId = account.OrgId, Container = "demo", Location = "invoices", FileName = $"{account.AccountNumber}.pdf", DataComplete = true, DownloadToken = account.AccountNumber };
            repo.Add(new Invoice { OrgId = account.OrgId, AccountId = account.AccountId, InvoiceNumber = "INV" + account.AccountNumber, FileLinks = [new FileLink { File = file, FileType = FileLinkType.Pdf, AccountId = account.AccountId }] });
            await repo.SaveChangesAsync();
            return file.FileId;
        });
        var request = new TransactionRequestDownloadDto
        {
            DownloadType = FileLinkType.Pdf, Items = [new() { TransactionNumber = "INV" + account.AccountNumber, TransactionType = AccountFinanceType.Invoice }],
        };

        var completed = await Demo.FileDownloadRequest.DownloadAsync(request);
        // The identical request is made twice so one can be cancelled straight away while the
        // other runs on.
        var cancelled = await Demo.FileDownloadRequest.DownloadAsync(request);
        var cancel = await Demo.FileDownloadRequest.CancelFileDownloadRequestById(cancelled.FileRequestId);
        // Only the first request is waited on; the second was cancelled by the call before.
        var done = await WhenDoneAsync(() => Demo.FileDownloadRequest.GetFileDownloadRequestById(completed.FileRequestId));
        var list = await Demo.FileDownloadRequest.ListAsync();

        Assert.Equal(FileDownloadStatus.Cancelled, cancel.Status);
        Assert.Equal(FileDownloadStatus.Completed, done.Status);
        using var zip = new ZipArchive(await Demo.FileDownloadRequest.DownloadFileRequest(done.DownloadToken));
        // The zip's single entry carries the stored PDF's file name.
        Assert.Equal($"{account.AccountNumber}.pdf", Assert.Single(zip.Entries).FullName);
        Assert.Equal(FileDownloadStatus.Completed, list.Items.Single(x => x.FileDownloadRequestId == completed.FileRequestId).Status);
        Assert.Equal(FileDownloadStatus.Cancelled, list.Items.Single(x => x.FileDownloadRequestId == cancelled.FileRequestId).Status);
    }
}
