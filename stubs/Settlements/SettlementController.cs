// STAND-IN (market settlement service): participants, options, the calendar and cases, as the
// Settlements screens call them through SettlementWebClient.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using BraroLio.Portal.Model.Interface;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.Model;
using CaseFileUpload = BraroLio.Settlements.Model.Entities.CaseFileUpload;

namespace BraroLio.Stubs.Settlements;

[Route("api/org/{org}/settlement")]
public class SettlementController(SettlementStore store, IStorageProvider storage, IConfiguration config,
    SettlementOptionModel tolerance) : SettlementControllerBase(store)
{
    [HttpGet("participant")]
    public Task<List<string>> ParticipantCodes(string org) =>
        Store.Participants.Where(x => x.OrgCode == org).OrderBy(x => x.ParticipantCode).Select(x => x.ParticipantCode!).ToListAsync();

    /// <summary>
    /// The org's row, or Settlements.Model's SettlementOptions defaults when it has none.
    /// </summary>
    [HttpGet("options")]
    public async Task<OrgOption> Options(string org)
    {
        var option = await Store.OrgOptions.AsNoTracking().FirstOrDefaultAsync(x => x.OrgCode == org);
        if (option is not null) return option;
        var defaults = new SettlementOptions();
        return new OrgOption
        {
            OrgCode = org,
            SystemStartDate = defaults.SystemStartDate,
            PmdWaitTimeHours = defaults.PmdWaitTimeHours,
            WaitTimeSettleDetail = defaults.WaitTimeSettleDetail,
            SettleLookBackWeeks = defaults.SettleLookBackWeeks,
            WaitTimeHoursCompareDetail = defaults.WaitTimeHoursCompareDetail,
            MaxWaitTime = defaults.MaxWaitTime,
            MaxExceptionsToProcess = defaults.MaxExceptionsToProcess,
            MaxExportRows = defaults.MaxExportRows,
        };
    }

    /// <summary>
    /// Every settlement week of the year (0: this year) with the participant's cases.
    /// </summary>
    [HttpGet("participant/{participantCode}/weeks")]
    public async Task<List<CalendarItem>> Weeks(string org, string participantCode, int year = 0)
    {
        var participant = await ParticipantAsync(org, participantCode);
        if (year == 0) year = DateTime.Today.Year;
        var cases = await Store.Cases.AsNoTracking()
            .Where(x => x.ParticipantId == participant.ParticipantId && x.ContractYear == year).ToListAsync();
        return Enumerable.Range(1, SettlementWeeks.Count(year))
            .Select(week => SettlementWeeks.Week(participant, year, week, cases.Where(x => x.Weekno == week).ToList()))
            .ToList();
    }

    [HttpGet("participant/{participantCode}/calendar/{year:int}/{weekNo:int}")]
    public async Task<CalendarItem> Calendar(string org, string participantCode, int year, int weekNo)
    {
        var participant = await ParticipantAsync(org, participantCode);
        return await WeekAsync(participant, year, weekNo);
    }

    private async Task<CalendarItem> WeekAsync(BraroLio.Settlements.Model.Entities.Participant participant, int year, int weekNo)
    {
        if (year < 1 || year > 9998 || weekNo < 1 || weekNo > SettlementWeeks.Count(year))
            throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"No settlement week {weekNo} in {year}");
        var cases = await Store.Cases.AsNoTracking()
            .Where(x => x.ParticipantId == participant.ParticipantId && x.ContractYear == year && x.Weekno == weekNo)
            .OrderBy(x => x.SettlementCase).ToListAsync();
        return SettlementWeeks.Week(participant, year, weekNo, cases);
    }

    /// <summary>
    /// The case with its participant, its week (and the week's cases) and the revision cases it points to.
    /// </summary>
    [HttpGet("participant/{participantCode}/case/{settlementCase:int}")]
    public async Task<CaseDataDto> Case(string org, string participantCode, int settlementCase)
    {
        var participant = await ParticipantAsync(org, participantCode);
        var found = await Store.Cases.AsNoTracking()
            .FirstOrDefaultAsync(x => x.ParticipantId == participant.ParticipantId && x.SettlementCase == settlementCase)
            ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Case {settlementCase} not found for {participantCode}");
        found.Participant = new ParticipantDto { ParticipantCode = participant.ParticipantCode };
        found.Calendar = await WeekAsync(participant, found.ContractYear, found.Weekno);
        found.Rev1SettlementCase = await Store.Cases.AsNoTracking().FirstOrDefaultAsync(x => x.CaseId == found.Rev1SettlementCaseId);
        found.Rev2SettlementCase = await Store.Cases.AsNoTracking().FirstOrDefaultAsync(x => x.CaseId == found.Rev2SettlementCaseId);
        return found;
    }

    [HttpGet("participant/{participantCode}/case/{settlementCase:int}/hierarchy")]
    public async Task<List<CaseTniTotalDto>> Hierarchy(string org, string participantCode, int settlementCase)
    {
        var found = await Case(org, participantCode, settlementCase);
        return await Store.CaseTniTotals.AsNoTracking().Where(x => x.CaseId == found.CaseId)
            .OrderBy(x => x.Region).ThenBy(x => x.Area).ThenBy(x => x.Tni).ToListAsync();
    }

    /// <summary>
    /// The case's charges summed per charge group; the total of each amount is its main plus its revision.
    /// </summary>
    [HttpGet("case/{caseId:int}/charges/summary")]
    public async Task<List<ChargeSummaryDto>> ChargesSummary(string org, int caseId)
    {
        var found = await CaseAsync(org, caseId);
        var charges = await Store.Charges.AsNoTracking().Where(x => x.CaseId == found.CaseId).ToListAsync();
        return charges.GroupBy(x => (x.ChargeGroupNumber, x.ChargeGroupName)).OrderBy(x => x.Key.ChargeGroupNumber)
            .Select(group => new ChargeSummaryDto
            {
                Num = group.Key.ChargeGroupNumber,
                ChargeGroupName = group.Key.ChargeGroupName,
                ExGst = group.Sum(x => x.ChargeAmountExGst),
                Gst = group.Sum(x => x.ChargeAmountGst),
                IncGst = group.Sum(x => x.ChargeAmountIncGst),
                RevisionExGst = group.Sum(x => x.RevisionmAmountExGst),
                RevisionGst = group.Sum(x => x.RevisionChargeAmountGst),
                RevisionInGst = group.Sum(x => x.RevisionChargeAmountIncGst),
                TotalExGst = group.Sum(x => x.ChargeAmountExGst + x.RevisionmAmountExGst),
                TotalGst = group.Sum(x => x.ChargeAmountGst + x.RevisionChargeAmountGst),
                TotalIncGst = group.Sum(x => x.ChargeAmountIncGst + x.RevisionChargeAmountIncGst),
            }).ToList();
    }

    /// <summary>
    /// The case's finance rows in state, network, meter type, profile and account order (RowIndex).
    /// </summary>
    [HttpGet("participant/{participantCode}/case/{settlementCase:int}/finance")]
    public async Task<List<CaseFinanceDetailItemDto>> Finance(string org, string participantCode, int settlementCase)
    {
        var participant = await ParticipantAsync(org, participantCode);
        var rows = await Store.CaseFinanceDetails.AsNoTracking()
            .Where(x => x.ParticipantId == participant.ParticipantId && x.SettlementCase == settlementCase)
            .OrderBy(x => x.State).ThenBy(x => x.Network).ThenBy(x => x.MeterType).ThenBy(x => x.ProfileType).ThenBy(x => x.AccountCode)
            .ToListAsync();
        return rows.Select((x, i) => new CaseFinanceDetailItemDto
        {
            SettlementCase = x.SettlementCase,
            ParticipantId = x.ParticipantId,
            State = x.State,
            Network = x.Network,
            MeterType = x.MeterType,
            ProfileType = x.ProfileType,
            AccountCode = x.AccountCode,
            TniVolumeMwh = x.TniVolumneMwh,
            RrnVolumeMwh = x.RrnVolumeMwh,
            SwapAmount = x.SwapAmount,
            ExtGst = x.ExtGst,
            Gst = x.Gst,
            IncGst = x.IncGst,
            RevTniVolumeMwh = x.RevTniVolumneMwh,
            RevRrnVolumeMwh = x.RevRrnVolumeMwh,
            RevAmountMwh = x.RevSwapAmount,
            RevExtGst = x.RevExtGst,
            RevGst = x.RevGst,
            RevIncGst = x.RevIncGst,
            RowIndex = i + 1,
        }).ToList();
    }

    /// <summary>
    /// One row per check, with the case's latest result of it.
    /// </summary>
    [HttpGet("case/{caseId:int}/checks")]
    public async Task<List<VwCaseCheckResultDto>> Checks(string org, int caseId)
    {
        var found = await CaseAsync(org, caseId);
        var participant = await Store.Participants.AsNoTracking().FirstAsync(x => x.ParticipantId == found.ParticipantId);
        var latest = await LatestResultsAsync(caseId);
        return (await Store.CaseChecks.AsNoTracking().OrderBy(x => x.DisplayOrder).ToListAsync()).Select(check =>
        {
            latest.TryGetValue(check.CaseCheckId, out var result);
            return new VwCaseCheckResultDto
            {
                CaseCheckId = check.CaseCheckId,
                CaseId = found.CaseId,
                SettlementCase = found.SettlementCase,
                ContractYear = found.ContractYear,
                Weekno = found.Weekno,
                SettlementStatus = found.SettlementStatus ?? string.Empty,
                ParticipantCode = participant.ParticipantCode ?? string.Empty,
                ParticipantId = found.ParticipantId,
                DisplayOrder = check.DisplayOrder,
                GroupName = check.GroupName,
                CheckCode = check.CheckCode,
                CheckDescription = check.CheckDescription,
                CheckType = check.CheckType,
                CaseCheckResultId = result?.CaseCheckResultId,
                Outcome = result?.Outcome ?? string.Empty,
                SourceValue = result?.SourceValue,
                TargetValue = result?.TargetValue,
                Unit = result?.Unit ?? string.Empty,
                Diff = result?.Diff,
                PercentDiff = result?.PercentDiff,
                LastCheckUtc = result?.LastCheckUtc,
                Notes = result?.Notes ?? string.Empty,
            };
        }).ToList();
    }

    private async Task<Dictionary<int, CaseCheckResult>> LatestResultsAsync(int caseId) =>
        (await Store.CaseCheckResults.AsNoTracking().Where(x => x.CaseId == caseId).ToListAsync())
        .GroupBy(x => x.CaseCheckId)
        .ToDictionary(x => x.Key, x => x.OrderByDescending(r => r.LastCheckUtc).ThenByDescending(r => r.CaseCheckResultId).First());

    /// <summary>
    /// Runs the case's checks again (see <see cref="CaseChecks.Run"/>).
    /// </summary>
    [HttpPost("case/{caseId:int}/recheck")]
    public async Task Recheck(string org, int caseId, bool resetAll = false)
    {
        var found = await CaseAsync(org, caseId);
        var tnis = await Store.CaseTniTotals.AsNoTracking().Where(x => x.CaseId == caseId).ToListAsync();
        var checks = await Store.CaseChecks.AsNoTracking().ToListAsync();
        Store.CaseCheckResults.AddRange(CaseChecks.Run(found, tnis, checks, await LatestResultsAsync(caseId), tolerance, resetAll, DateTime.UtcNow));
        found.LastModifiedUtc = DateTime.UtcNow;
        await Store.SaveChangesAsync();
    }

    /// <summary>
    /// Keeps the file in the storage stand-in under the participant's container and records it on the case.
    /// </summary>
    [HttpPost("participant/{participantCode}/case/{settlementCase:int}/file")]
    public async Task<CaseFileUploadDto> Upload(string org, string participantCode, int settlementCase,
        [FromForm] string? name, [FromForm] int fileType, IFormFile? file)
    {
        if (file is null || file.Length == 0)
            throw new ArgumentException("A file is required.");
        var found = await Case(org, participantCode, settlementCase);
        var participant = await ParticipantAsync(org, participantCode);
        var fileName = Path.GetFileName(string.IsNullOrWhiteSpace(name) ? file.FileName : name);
        var container = string.IsNullOrWhiteSpace(participant.FileContainer) ? "settlements" : participant.FileContainer;
        var location = $"{org}/{participant.ParticipantCode}/{found.SettlementCase}";
        using var content = new MemoryStream();
        await file.CopyToAsync(content);
        var stored = await storage.UploadBytesAsync(container, $"{location}/{fileName}", content.ToArray());
        var upload = new CaseFileUpload
        {
            FileName = fileName,
            UploadDate = DateTime.Now,
            UploadedBy = User.Identity?.Name ?? string.Empty,
            Container = container,
            Location = location,
            FileUrl = StorageUrl(config, stored),
            SettlementCase = found.SettlementCase,
            ParticipantId = participant.ParticipantId,
            IsDeleted = false,
            FileType = fileType,
        };
        Store.CaseFileUploads.Add(upload);
        await Store.SaveChangesAsync();
        return FileDto(upload);
    }

    [HttpGet("participant/{participantCode}/case/{settlementCase:int}/file")]
    public async Task<List<CaseFileUploadDto>> Files(string org, string participantCode, int settlementCase)
    {
        var participant = await ParticipantAsync(org, participantCode);
        return (await Store.CaseFileUploads.AsNoTracking()
                .Where(x => x.ParticipantId == participant.ParticipantId && x.SettlementCase == settlementCase && x.IsDeleted != true)
                .OrderByDescending(x => x.UploadDate).ToListAsync())
            .Select(FileDto).ToList();
    }

    private static CaseFileUploadDto FileDto(CaseFileUpload x) => new()
    {
        FileId = x.FileId,
        FileName = x.FileName,
        UploadDate = x.UploadDate,
        UploadedBy = x.UploadedBy,
        Location = x.Location,
        FileUrl = x.FileUrl,
        Container = x.Container,
        SettlementCase = x.SettlementCase,
        ParticipantId = x.ParticipantId,
        IsDeleted = x.IsDeleted,
        FileType = x.FileType,
    };

    /// <summary>
    /// The address the server serves a stored file at (Storage:BaseUrl, as the storage stand-in keeps it).
    /// </summary>
    public static string StorageUrl(IConfiguration config, string storedPath) =>
        $"{(config["Storage:BaseUrl"] ?? "/storage").TrimEnd('/')}/{string.Join('/', storedPath.Split('/').Select(Uri.EscapeDataString))}";

    /// <summary>
    /// Changes the given fields of the case; an authorisation is checked as the case page checks it
    /// (Settlements.FrontEnd.SharedModel's CaseUpdateDtoValidator with the case's run status).
    /// </summary>
    [HttpPut("case")]
    public async Task<CaseDataDto> Update(string org)
    {
        var update = await Body<CaseUpdateDto>();
        var participant = await Store.Participants.AsNoTracking()
            .FirstOrDefaultAsync(x => x.ParticipantId == update.ParticipantId && x.OrgCode == org)
            ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Participant {update.ParticipantId} not found for {org}");
        var found = await Store.Cases.FirstOrDefaultAsync(x => x.ParticipantId == participant.ParticipantId && x.SettlementCase == update.SettlementCase)
            ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Case {update.SettlementCase} not found");
        var validation = await new CaseUpdateDtoValidator().ValidateAsync(update);
        if (validation.IsValid && update.CheckAuthorised.HasValue)
            validation = await new CaseUpdateDtoValidator((SettlementRunStatus)found.RunStatusCode).ValidateAsync(update);
        if (!validation.IsValid)
            throw new ArgumentException(string.Join(Environment.NewLine, validation.Errors.Select(x => x.ErrorMessage)));

        found.ContractYear = update.ContractYear ?? found.ContractYear;
        found.Weekno = update.WeekNo ?? found.Weekno;
        found.Startdate = update.StartDate ?? found.Startdate;
        found.Enddate = update.EndDate ?? found.Enddate;
        found.SettlementStatus = update.SettlementStatus ?? found.SettlementStatus;
        found.RunStatusCode = update.RunStatusCode is { } run ? (int)run : found.RunStatusCode;
        found.CheckAuthorised = update.CheckAuthorised ?? found.CheckAuthorised;
        found.SystemComment = update.SystemComment ?? found.SystemComment;
        found.UserComment = update.UserComment ?? found.UserComment;
        found.AuthorisedDate = update.AuthorisedDate ?? found.AuthorisedDate;
        found.AuthorisedUserName = update.AuthorisedUserName ?? found.AuthorisedUserName;
        found.AuthorisedNote = update.AuthorisedNote ?? found.AuthorisedNote;
        found.LastModifiedUtc = DateTime.UtcNow;
        await Store.SaveChangesAsync();
        return await Case(org, participant.ParticipantCode!, found.SettlementCase);
    }
}
