/*
 * Drives the Settlements endpoints end to end. Each test writes rows straight into a scoped
 * SettlementStore and calls the server through SettlementWebClient over the admin HttpClient. It
 * then compares the answer with the seeded figures, and sometimes also the store or the portal
 * repository. All tests share one PortalApp, so SeedCase gives every call a new participant code,
 * and case number 1001 is kept apart by participant. Where a status code matters, the test makes
 * the raw HTTP call with app.Admin() instead of going through the client.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Common.Services;
using BraroLio.Settlements.FrontEnd.ClientService;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;
using BraroLio.Settlements.FrontEnd.SharedModel.Requests;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Stubs.Settlements;
using ExportDetailRow = BraroLio.Settlements.Model.Entities.ExportDetail;

namespace BraroLio.Tests.Server;

/// <summary>
/// The Settlements screens' calls, made by Settlements.FrontEnd's SettlementWebClient (org IXNEVIA, as the client
/// builds it) over the server, answered by the settlement stand-in from rows put in its store.
/// </summary>
public class SettlementsTests(PortalApp app) : IClassFixture<PortalApp>
{
    private const string Org = "IXNEVIA";

    /// <summary>
    /// A new client is built per call, and every request it makes goes through the one admin
    /// HttpClient handed out by Clients, under the fixed org code.
    /// </summary>
    private ISettlementService Client() => new SettlementWebClient(new HttpClientService(new Clients(app.Admin())), Org);

    /// <summary>
    /// Answers every CreateClient name with the same HttpClient, so whatever client name
    /// SettlementWebClient asks for, the request is sent through the signed admin client.
    /// </summary>
    private sealed class Clients(HttpClient client) : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => client;
    }

    private async Task<T> Store<T>(Func<SettlementStore, Task<T>> work)
    {
        // SettlementStore is resolved from a fresh scope so each piece of work gets its own store.
        // Awaiting inside the using matters: returning the task unawaited would dispose the scope
        // while the work still runs.
        using var scope = app.Portal.Services.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<SettlementStore>());
    }

    /// <summary>A participant of the org with a preliminary case (run code 6) in week 46 of 2026.</summary>
    private async Task<(Participant Participant, CaseDataDto Case)> SeedCase(Action<CaseDataDto>? figures = null)
    {
        // The code is P plus the first eight hex characters of a new Guid, upper-cased, so seeds
        // made in the shared fixture don't clash.
        var participant = new Participant { ParticipantCode = "P" + Guid.NewGuid().ToString("N")[..8].ToUpper(), OrgCode = Org };
        var @case = new CaseDataDto
        {
            SettlementCase = 1001, ContractYear = 2026, Weekno = 46, RunStatusCode = 6, SettlementStatus = "PRELIMINARY",
            Startdate = new DateTime(2026, 11, 8), Enddate = new DateTime(2026, 11, 14), CreatedUtc = DateTime.UtcNow,
        };
        // Overrides run before anything is saved, so the figures set here are the ones stored.
        figures?.Invoke(@case);
        await Store(async s =>
        {
            s.Participants.Add(participant);
            // The participant is saved first so that its generated ParticipantId exists to put on
            // the case before the case is added.
            await s.SaveChangesAsync();
            @case.ParticipantId = participant.ParticipantId;
            s.Cases.Add(@case);
            return await s.SaveChangesAsync();
        });
        return (participant, @case);
    }

    [Fact]
    public async Task HomeListsTheParticipantsAndTheYearsWeeksWithTheirCases()
    {
        var (participant, @case) = await SeedCase();
        var service = Client();

        var codes = await service.ParticipantCodes();
        var options = await service.GetOrgOptions();
        var weeks = await service.GetSettlementsWeeks(participant.ParticipantCode!, 2026);

        Assert.Contains(participant.ParticipantCode, codes);
        Assert.Equal(new DateTime(2023, 2, 5), options.SystemStartDate);
        // 2026 is expected to have 52 weeks, the first starting on Sunday 28 Dec 2025. Forty-five
        // weeks on from that, week 46 starts on 8 Nov 2026, as seeded.
        Assert.Equal(52, weeks.Count);
        Assert.Equal(new DateTime(2025, 12, 28), weeks[0].Startdate);
        var week = weeks.Single(x => x.Weekno == 46);
        Assert.Equal(new DateTime(2026, 11, 8), week.Startdate);
        Assert.Equal(@case.SettlementCase, Assert.Single(week.Cases).SettlementCase);
        Assert.Empty(weeks.Where(x => x.Weekno != 46).SelectMany(x => x.Cases));
    }

    [Fact]
    public async Task WeekCalendarHasItsStatementDatesAndAWeekOutsideTheYearIsNotFound()
    {
        var (participant, _) = await SeedCase();

        var week = await Client().GetCalendarAsync(participant.ParticipantCode!, 2026, 46);
        // Raw call for week 53, which 2026 does not have among its 52 weeks, so the NotFound
        // status can be read.
        var missing = await app.Admin().GetAsync($"api/org/{Org}/settlement/participant/{participant.ParticipantCode}/calendar/2026/53");

        Assert.Equal(new DateTime(2026, 11, 14), week!.Enddate);
        // Expected statement dates for the week ending 14 Nov. The preliminary comes six days
        // later on the 20th, the final on 9 Dec, and payment two days after that on 11 Dec.
        Assert.Equal(new DateTime(2026, 11, 20), week.PreliminaryStatementDate);
        Assert.Equal(new DateTime(2026, 12, 9), week.FinalStatementDate);
        Assert.Equal(new DateTime(2026, 12, 11), week.PaymentDate);
        Assert.Equal(new DateTime(2027, 4, 28), week.Revision1StatementDate);
        Assert.Equal(1001, week.CurrentSettlementCase);
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public async Task CaseDetailHasItsTabsAndAnUploadedFileIsKeptAndListed()
    {
        var (participant, @case) = await SeedCase();
        await Store(async s =>
        {
            // One TNI total gives the hierarchy tab a single row to return.
            s.CaseTniTotals.Add(new CaseTniTotalDto { CaseId = @case.CaseId, Region = "NSW1", Area = "Sydney", Tni = "NSYD", AemoTotalKwh = 1000 });
            // Two Energy charges sit in the same group. The expected sum is 100 + 50 = 150 ex GST,
            // with a revision of -10 (the second charge has none), for a total of 150 - 10 = 140.
            s.Charges.AddRange(
                new Charge { CaseId = @case.CaseId, ChargeGroupNumber = 1, ChargeGroupName = "Energy", ChargeAmountExGst = 100, RevisionmAmountExGst = -10 },
                new Charge { CaseId = @case.CaseId, ChargeGroupNumber = 1, ChargeGroupName = "Energy", ChargeAmountExGst = 50 });
            // Finance rows are added VIC first and NSW second. The assertion orders by RowIndex
            // and expects NSW before VIC, and VIC's total is 5 plus 1 of revision = 6.
            s.CaseFinanceDetails.AddRange(
                new CaseFinanceDetails { ParticipantId = participant.ParticipantId, SettlementCase = 1001, State = "VIC", SwapAmount = 5, RevSwapAmount = 1 },
                new CaseFinanceDetails { ParticipantId = participant.ParticipantId, SettlementCase = 1001, State = "NSW", SwapAmount = 7 });
            return await s.SaveChangesAsync();
        });
        var service = Client();
        var code = participant.ParticipantCode!;

        var detail = await service.GetCaseAsync(code, 1001);
        var hierarchy = await service.GetCaseHierarchy(code, 1001);
        var charges = await service.GetCaseChargesSummary(@case.CaseId);
        var finance = await service.GetCaseFinanceData(code, 1001);
        // Uploads a small CSV as file type 2 from a u8 literal; fetching the listed FileUrl later
        // must return the same text, which shows the content was stored and not just recorded.
        await service.UploadFile(code, 1001, "SR_1001.csv", new MemoryStream("Tni,Kwh\nNSYD,1000\n"u8.ToArray()), 2);
        var files = await service.GetCaseUploadedFiles(code, 1001);

        Assert.Equal(code, detail!.Participant.ParticipantCode);
        Assert.Equal(new DateTime(2026, 11, 20), detail.Calendar.PreliminaryStatementDate);
        Assert.Equal("NSYD", Assert.Single(hierarchy).Tni);
        var energy = Assert.Single(charges);
        Assert.Equal((150m, -10m, 140m), (energy.ExGst, energy.RevisionExGst, energy.TotalExGst));
        Assert.Equal(["NSW", "VIC"], finance.OrderBy(x => x.RowIndex).Select(x => x.State));
        Assert.Equal(6, finance.Single(x => x.State == "VIC").Total);
        var file = Assert.Single(files);
        Assert.Equal(("SR_1001.csv", 2), (file.FileName, file.FileType));
        Assert.Equal("Tni,Kwh\nNSYD,1000\n", await app.Admin().GetStringAsync(file.FileUrl));
    }

    [Fact]
    public async Task UploadWithNoFileIsRefused()
    {
        var (participant, _) = await SeedCase();

        // The multipart body carries the name and fileType fields but no file part. This must give
        // BadRequest and leave nothing listed.
        var response = await app.Admin().PostAsync($"api/org/{Org}/settlement/participant/{participant.ParticipantCode}/case/1001/file",
            new MultipartFormDataContent { { new StringContent("SR.csv"), "name" }, { new StringContent("2"), "fileType" } });

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Empty(await Client().GetCaseUploadedFiles(participant.ParticipantCode!, 1001));
    }

    [Fact]
    public async Task RecheckComputesTheChecksFromTheCaseAndKeepsPassedOnesUnlessAllAreReset()
    {
        // The figures are chosen so the checks split. MWh 1000 vs 995 (diff 5) passes, UFE 10 vs 8
        // fails, and dollars 90000 vs 89950 passes.
        var (_, @case) = await SeedCase(c =>
        {
            (c.TotalSettlementMwh, c.TotalMeterDataMwh) = (1000m, 995m);
            (c.UfeAemoTotalMwh, c.UfeBillingTotalMwh) = (10m, 8m);
            (c.TotalSettlementDraveDorst, c.DollarBillingTotal) = (90000m, 89950m);
        });
        var service = Client();

        await service.RecheckCase(@case.CaseId);
        var checks = (await service.GetCaseChecks(@case.CaseId)).ToDictionary(x => x.CheckCode);
        // A second recheck without reset is expected to re-run only the checks that did not pass.
        await service.RecheckCase(@case.CaseId);
        var afterRecheck = await Store(s => s.CaseCheckResults.CountAsync(x => x.CaseId == @case.CaseId));
        await service.RecheckCase(@case.CaseId, resetAll: true);
        var afterReset = await Store(s => s.CaseCheckResults.CountAsync(x => x.CaseId == @case.CaseId));

        Assert.Equal(("pass", 1000m, 995m, 5m), (checks["MWHCOMPARE"].Outcome, checks["MWHCOMPARE"].SourceValue, checks["MWHCOMPARE"].TargetValue, checks["MWHCOMPARE"].Diff));
        Assert.Equal("fail", checks["UFE"].Outcome);
        Assert.Equal("pass", checks["DOLLARCOMPARE"].Outcome);
        Assert.Equal("fail", checks["TOLERANCE"].Outcome);
        Assert.Equal("fail", checks["INVOICERCVD"].Outcome);
        Assert.Equal("notaplic", checks["TNI_TOTALS"].Outcome);
        // Results are kept as rows. The first run writes 6, the second adds 4 for the checks that
        // did not pass (two passed, and notaplic counts as not passed), and the reset re-runs all
        // 6 again.
        Assert.Equal(6 + 4, afterRecheck);
        Assert.Equal(6 + 4 + 6, afterReset);
    }

    [Fact]
    public async Task AuthorisingACaseNeedsAFinalCase()
    {
        var (participant, prelim) = await SeedCase();
        // A second case for another participant, with the same case number 1001 but a Final run
        // status.
        var (_, final) = await SeedCase(c => c.RunStatusCode = (int)SettlementRunStatus.Final);
        // The update names the case by participant and case number, so each case is picked out by
        // its own ParticipantId.
        var update = (CaseDataDto c) => new CaseUpdateDto
        {
            ParticipantId = c.ParticipantId, SettlementCase = 1001, CheckAuthorised = true,
            AuthorisedDate = DateTime.Now, AuthorisedUserName = "Ada Admin", AuthorisedNote = "Checked against the invoice",
        };

        var refused = await app.Admin().PutAsJsonAsync($"api/org/{Org}/settlement/case", update(prelim));
        var authorised = await Client().UpdateCaseAsync(update(final));

        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.True(authorised.CheckAuthorised);
        Assert.Equal("Checked against the invoice", authorised.AuthorisedNote);
        // Read straight from the store to show that the refused update left the preliminary case
        // unauthorised.
        Assert.False(await Store(s => s.Cases.Where(x => x.CaseId == prelim.CaseId).Select(x => x.CheckAuthorised).SingleAsync()));
    }

    [Fact]
    public async Task ExportsScreenListsTheParticipantsExportsAndTheirFiles()
    {
        var (participant, @case) = await SeedCase();
        await Store(async s =>
        {
            // Two export definitions for the participant. Their names carry the participant code
            // so they stay unique in the shared fixture.
            s.ParticipantExportFiles.AddRange(
                new ParticipantExportFile { ParticipantId = participant.ParticipantId, ExportName = "Daily" + participant.ParticipantCode, Trigger = (BraroLio.Settlements.Model.Enums.ExportTrigger)1 },
                new ParticipantExportFile { ParticipantId = participant.ParticipantId, ExportName = "Case" + participant.ParticipantCode, Trigger = (BraroLio.Settlements.Model.Enums.ExportTrigger)100 });
            // Three export details are added. One is a Daily row from 2026 with container,
            // location and file name. One is a Case row tied to the case with a ready FileUrl. One
            // is an older Daily row from 2025.
            s.ExportDetails.AddRange(
                new ExportDetailRow { ParticipantId = participant.ParticipantId, ExportName = "Daily" + participant.ParticipantCode, LastExported = new DateTime(2026, 12, 1), Container = "settlements", FileLocation = "exports", FileName = "d1.csv" },
                new ExportDetailRow { ParticipantId = participant.ParticipantId, ExportName = "Case" + participant.ParticipantCode, CaseId = @case.CaseId, LastExported = new DateTime(2026, 11, 21), FileUrl = "/storage/case.csv" },
                new ExportDetailRow { ParticipantId = participant.ParticipantId, ExportName = "Daily" + participant.ParticipantCode, LastExported = new DateTime(2025, 12, 1) });
            return await s.SaveChangesAsync();
        });
        var export = Client().Export;
        var code = participant.ParticipantCode!;

        var files = await export.GetExportFiles(code);
        // Unpaged list of the participant's exports in 2026. It is expected to hold two rows,
        // because the 2025 detail falls outside the year.
        var year = await export.GetParticipantExportedFiles(2026, new PageRequest<string> { item = code, IsPaged = false });
        // First page of five of the Daily details. Both Daily rows count, and the newest one (1
        // Dec 2026) comes first.
        var daily = await export.ExportDetails(new PageRequest<ExportDetailRequest>
            { Page = 1, PageSize = 5, item = new ExportDetailRequest { ParticipantCode = code, Trigger = eSettlementExportTrigger.Daily } });
        var ofCase = await export.GetExportedFiles(@case.CaseId);
        // Link for the newest Daily detail, expected as /storage/ followed by container, location
        // and file name joined by slashes.
        var link = await export.DownloadExportDetailFile(code, daily.Items.First().ExportDetailId);

        Assert.Equal([eSettlementExportTrigger.Case, eSettlementExportTrigger.Daily], files.Items.Select(x => x.Trigger));
        Assert.Equal(2, year.TotalItemCount);
        Assert.Equal(2, daily.TotalItemCount);
        Assert.Equal(new DateTime(2026, 12, 1), daily.Items.First().LastExported);
        Assert.Equal("/storage/case.csv", Assert.Single(ofCase).FileUrl);
        Assert.Equal("/storage/settlements/exports/d1.csv", link);
    }

    [Fact]
    public async Task ContractsAreListedFromThePortalAfterASyncAndASyncOfAContractTheServiceDropsRemovesIt()
    {
        await Store(async s =>
        {
            s.Contracts.AddRange(
                new ContractItemDto { OrgCode = Org, ContractName = "IXN-RES-NSW", Region = "NSW1", GlAccountCode = "41000", Margin = 12.5m },
                new ContractItemDto { OrgCode = Org, ContractName = "IXN-SME-VIC", Region = "VIC1" });
            return await s.SaveChangesAsync();
        });
        var contracts = Client().Contracts;

        // Contracts put only in the settlement store are not listed before a sync, so the list
        // reads the portal's copies.
        var before = await contracts.ListAsync(new ContractQueryDto());
        await contracts.SyncContracts(new DateTime(2026, 12, 14));
        var after = await contracts.ListAsync(new ContractQueryDto());
        // The VIC contract is deleted from the settlement store, so a later sync of it finds
        // nothing there.
        await Store(async s => { s.Contracts.Remove(await s.Contracts.SingleAsync(x => x.ContractName == "IXN-SME-VIC")); return await s.SaveChangesAsync(); });
        // Syncing a contract the store no longer has returns null, and the list afterwards shows
        // that the contract was removed from the portal.
        var dropped = await contracts.SyncContract("IXN-SME-VIC", new DateTime(2026, 12, 15));
        var synced = await contracts.SyncContract("IXN-RES-NSW", new DateTime(2026, 12, 15));
        var last = await contracts.ListAsync(new ContractQueryDto { ContractName = "IXN" });

        Assert.Empty(before.Items);
        Assert.Equal(["IXN-RES-NSW", "IXN-SME-VIC"], after.Items.Select(x => x.ContractName));
        Assert.Equal(("41000", 12.5m, true), (after.Items[0].GlAccountCode, after.Items[0].Margin, after.Items[0].SuccessfulImport));
        Assert.Null(dropped);
        // Resyncing NSW keeps its ContractId, so the sync updates the existing portal row rather
        // than adding a new one.
        Assert.Equal(after.Items[0].ContractId, synced!.ContractId);
        Assert.Equal(["IXN-RES-NSW"], last.Items.Select(x => x.ContractName));
        Assert.Equal("NSW1", await app.Db(repo => repo.Contracts.Items.Where(x => x.OrgCode == Org).Select(x => x.Region).SingleAsync()));
    }
}
