// STAND-IN (market settlement service): the export definitions and the files exported, as the
// Settlements screens call them through SettlementExportClient.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.FrontEnd.SharedModel.Enums;
using BraroLio.Settlements.FrontEnd.SharedModel.Requests;
using BraroLio.Settlements.Model.Enums;
using ExportDetailRow = BraroLio.Settlements.Model.Entities.ExportDetail;

namespace BraroLio.Stubs.Settlements;

[Route("api/org/{org}/settlement")]
public class SettlementExportController(SettlementStore store, IConfiguration config) : SettlementControllerBase(store)
{
    /// <summary>
    /// A participant's exports (its ParticipantExportFiles, with the definition of the same name), or
    /// with no participant the global export definitions. Trigger and scope numbers are the screens'.
    /// </summary>
    [HttpGet("export/files")]
    public async Task<PageResponse<ExportFileDto>> ExportFiles(string org, string? participantCode = null)
    {
        var definitions = await Store.ExportFiles.AsNoTracking().ToListAsync();
        List<ExportFileDto> items;
        if (string.IsNullOrWhiteSpace(participantCode))
        {
            items = definitions.Where(x => x.Scope == ExportFileScope.Global).Select(x => new ExportFileDto
            {
                FileId = x.FileId,
                Scope = (eSettlementExportScope)x.Scope,
                Trigger = (eSettlementExportTrigger)x.Trigger,
                IsActive = x.IsActive,
                IsDemo = x.IsDemo,
                ExportName = x.ExportName,
                ActiveFrom = x.ActiveFrom,
                ActiveUntil = x.ActiveUnitl,
                IsSettlementCaseExport = x.IsSettlementCaseExport,
                DayOfWeek = x.DayOfWeek ?? 0,
            }).ToList();
        }
        else
        {
            var participant = await ParticipantAsync(org, participantCode);
            var own = await Store.ParticipantExportFiles.AsNoTracking()
                .Where(x => x.ParticipantId == participant.ParticipantId).ToListAsync();
            items = own.Select(x =>
            {
                var definition = definitions.FirstOrDefault(d => d.ExportName == x.ExportName);
                return new ExportFileDto
                {
                    FileId = definition?.FileId ?? 0,
                    Scope = (eSettlementExportScope)x.Scope,
                    Trigger = (eSettlementExportTrigger)x.Trigger,
                    IsActive = x.IsActive,
                    IsDemo = x.IsDemo,
                    ExportName = x.ExportName,
                    ActiveFrom = x.ActiveFrom,
                    ActiveUntil = x.ActiveUnitl,
                    IsSettlementCaseExport = definition?.IsSettlementCaseExport ?? false,
                    DayOfWeek = definition?.DayOfWeek ?? 0,
                };
            }).ToList();
        }
        items = items.OrderBy(x => x.ExportName).ToList();
        return new PageResponse<ExportFileDto> { Items = items, TotalItemCount = items.Count, PageSize = Math.Max(1, items.Count) };
    }

    [HttpGet("case/{caseId:int}/export")]
    public async Task<List<ExportDetail>> CaseExports(string org, int caseId)
    {
        var found = await CaseAsync(org, caseId);
        return (await Store.ExportDetails.AsNoTracking().Where(x => x.CaseId == found.CaseId)
            .OrderByDescending(x => x.LastExported).ToListAsync()).Select(Dto).ToList();
    }

    /// <summary>
    /// The files exported for the participant (the request's item) during the year.
    /// </summary>
    [HttpPost("export/{year:int}/files")]
    public async Task<PageResponse<ExportDetail>> YearFiles(string org, int year)
    {
        var request = await Body<PageRequest<string>>();
        var participant = await ParticipantAsync(org, request.item ?? string.Empty);
        var from = new DateTime(year, 1, 1);
        return await PageAsync(Store.ExportDetails.AsNoTracking().Where(x => x.ParticipantId == participant.ParticipantId
            && x.LastExported >= from && x.LastExported < from.AddYears(1)), request);
    }

    /// <summary>
    /// The org's exported files, narrowed by the request's participant, export name and trigger (the
    /// trigger of the export definitions of that name).
    /// </summary>
    [HttpPost("export/details")]
    public async Task<PageResponse<ExportDetail>> Details(string org)
    {
        var request = await Body<PageRequest<ExportDetailRequest>>();
        var filter = request.item ?? new ExportDetailRequest();
        var query = Store.ExportDetails.AsNoTracking().Where(x =>
            x.OrgCode == org || Store.Participants.Any(p => p.ParticipantId == x.ParticipantId && p.OrgCode == org));
        if (!string.IsNullOrWhiteSpace(filter.ParticipantCode))
        {
            var participant = await ParticipantAsync(org, filter.ParticipantCode);
            query = query.Where(x => x.ParticipantId == participant.ParticipantId);
        }
        if (!string.IsNullOrWhiteSpace(filter.ExportName))
            query = query.Where(x => x.ExportName == filter.ExportName);
        if (filter.Trigger is { } trigger)
            query = query.Where(x => Store.ExportFiles.Any(f => f.ExportName == x.ExportName && (int)f.Trigger == (int)trigger)
                                     || Store.ParticipantExportFiles.Any(f => f.ExportName == x.ExportName && (int)f.Trigger == (int)trigger));
        return await PageAsync(query, request);
    }

    /// <summary>
    /// The address of an exported file of the participant.
    /// </summary>
    [HttpGet("participant/{participantCode}/export/detail/{exportDetailId:int}/file")]
    public async Task<JsonResult> DetailFile(string org, string participantCode, int exportDetailId)
    {
        var participant = await ParticipantAsync(org, participantCode);
        var detail = await Store.ExportDetails.AsNoTracking()
            .FirstOrDefaultAsync(x => x.ExportDetailId == exportDetailId && x.ParticipantId == participant.ParticipantId)
            ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Export detail {exportDetailId} not found for {participantCode}");
        return new JsonResult(Dto(detail).FileUrl);
    }

    private async Task<PageResponse<ExportDetail>> PageAsync<T>(IQueryable<ExportDetailRow> query, PageRequest<T> request)
    {
        request.ValidatePageParameters();
        var total = await query.CountAsync();
        query = query.OrderByDescending(x => x.LastExported).ThenByDescending(x => x.ExportDetailId);
        if (request.IsPaged)
        {
            request.SetPageParameters(total);
            query = query.Skip(Math.Max(0, (request.Page - 1) * request.PageSize)).Take(request.PageSize);
        }
        return new PageResponse<ExportDetail>
        {
            Items = (await query.ToListAsync()).Select(Dto).ToList(),
            TotalItemCount = total,
            Page = request.Page,
            PageSize = request.PageSize,
        };
    }

    /// <summary>
    /// An exported file's address is its FileUrl, else where the storage stand-in serves
    /// {container}/{location}/{file name}.
    /// </summary>
    private ExportDetail Dto(ExportDetailRow x) => new()
    {
        ExportDetailId = x.ExportDetailId,
        OrgCode = x.OrgCode,
        ExportName = x.ExportName,
        LastExported = x.LastExported,
        Container = x.Container,
        FileLocation = x.FileLocation,
        FileName = x.FileName,
        FileUrl = !string.IsNullOrWhiteSpace(x.FileUrl) ? x.FileUrl
            : SettlementController.StorageUrl(config, string.Join('/', new[] { x.Container, x.FileLocation, x.FileName }
                .Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim('/')))),
        CaseId = x.CaseId,
        RowCount = x.RowCount,
        ParticipantId = x.ParticipantId,
        Notes = x.Notes,
    };
}
