// STAND-IN (Taldaza back end, see TaldazaRepo.cs): disputes of invoice line items, as Taldaza.FrontEnd's IDispute
// calls them.
using System.Globalization;
using System.Text;
using CsvHelper;
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/dispute")]
public class DisputeController : TaldazaControllerBase
{
    [HttpGet("codes")]
    public async Task<List<DisputeCodeItemDto>> Codes(string org)
    {
        await OrgId(org);
        return (await Repo.DisputeCodes.OrderBy(c => c.Priority).ToListAsync()).Select(c => (DisputeCodeItemDto)c).ToList();
    }

    [HttpGet]
    public async Task<QueryResult<DisputeDetailItemDto>> List(string org, [FromQuery] DisputeDetailQueryDto query)
    {
        await new DisputeDetailQueryRequestValidator().ValidateAndThrowAsync(query);
        var orgId = await OrgId(org);
        var disputes = Repo.DisputeDetails.Where(d => d.OrgId == orgId);
        if (query.InvoiceId != null)
            disputes = disputes.Where(d => d.InvoiceLine.InvoiceId == query.InvoiceId);
        if (query.InvoiceLineId != null)
            disputes = disputes.Where(d => d.InvoiceLineId == query.InvoiceLineId);
        var list = await disputes.Include(d => d.InvoiceLine).AsNoTracking().ToListAsync();
        return Page(list.Select(Item).Where(d => Matches(query.Search, d.ReasonCode, d.LineIdentifier, d.TariffCode)), query);
    }

    [HttpPost]
    public async Task<DisputeDetailDataDto> Create(string org, DisputeDetailCreateDto item)
    {
        await new DisputeDetailCreateDtoValidator().ValidateAndThrowAsync(item);
        var dispute = (await Raise(org, [item.InvoiceLineItemId], item.ReasonCode, item.ReasonComment, item.StatusCode)).Single();
        return (DisputeDetailDataDto)dispute;
    }

    [HttpPost("list")]
    public async Task<List<DisputeDetailItemDto>> CreateList(string org, List<DisputeDetailCreateDto> items)
    {
        var created = new List<DisputeDetail>();
        foreach (var item in items)
        {
            await new DisputeDetailCreateDtoValidator().ValidateAndThrowAsync(item);
            created.AddRange(await Raise(org, [item.InvoiceLineItemId], item.ReasonCode, item.ReasonComment, item.StatusCode));
        }
        return created.Select(Item).ToList();
    }

    [HttpPost("bulk")]
    public async Task<List<DisputeDetailItemDto>> CreateBulk(string org, DisputeDetailBulkCreateDto item)
    {
        await new DisputeDetailBulkCreateDtoValidator().ValidateAndThrowAsync(item);
        return (await Raise(org, item.InvoiceLineItemIds, item.ReasonCode, item.ReasonComment, default)).Select(Item).ToList();
    }

    /// <summary>
    /// Disputes every line of the invoice; with ExcludeDisputeLines, the lines already disputed are
    /// left as they are.
    /// </summary>
    [HttpPost("invoice")]
    public async Task<List<DisputeDetailItemDto>> CreateInvoice(string org, DisputeInvoiceDto item)
    {
        await new DisputeInvoiceDtoValidator().ValidateAndThrowAsync(item);
        var orgId = await OrgId(org);
        var lines = await Repo.LineItems.Where(l => l.OrgId == orgId && l.InvoiceId == item.InvoiceSummaryId)
            .Where(l => !item.ExcludeDisputeLines || !l.DisputeDetails.Any(d => d.StatusCode != eDisputeDetailStatus.REJECTED && d.StatusCode != eDisputeDetailStatus.CANCELLED))
            .Select(l => l.InvoiceLineId).ToListAsync();
        if (lines.Count == 0)
            throw new AlsalioNotFoundException($"Invoice {item.InvoiceSummaryId} has no line to dispute");
        return (await Raise(org, lines, item.ReasonCode, item.Comments, default)).Select(Item).ToList();
    }

    /// <summary>
    /// One row per invoice that has disputes, filtered by participant, status and search.
    /// </summary>
    [HttpGet("summary")]
    public async Task<QueryResult<DisputeSummaryDto>> Summary(string org, [FromQuery] DisputeSummaryQueryDto query)
    {
        var orgId = await OrgId(org);
        var invoices = await Repo.InvoiceSummaries
            .Where(i => i.OrgId == orgId && i.InvoiceLineItems.Any(l => l.DisputeDetails.Any()))
            .Where(i => string.IsNullOrEmpty(query.Distributor) || i.InvoiceFile.Distributor.DistributorCode == query.Distributor)
            .Include(i => i.InvoiceFile).ThenInclude(f => f.Distributor)
            .Include(i => i.InvoiceLineItems).ThenInclude(l => l.DisputeDetails)
            .AsSplitQuery().AsNoTracking().ToListAsync();
        var summaries = invoices.Select(i => (DisputeSummaryDto)i)
            .Where(s => query.Status == null || s.StatusCodes.Contains(query.Status.Value))
            .Where(s => Matches(query.Search, s.InvoiceNumber, s.Nmi, s.ReasonCodes));
        return Page(summaries, query);
    }

    [HttpPut("status")]
    public async Task UpdateStatus(string org, Dictionary<int, eDisputeDetailStatus> statuses)
    {
        var disputes = await Disputes(org, statuses.Keys);
        foreach (var dispute in disputes)
        {
            dispute.StatusCode = statuses[dispute.DisputeDetailId];
            dispute.ModifiedOnUtc = DateTime.UtcNow;
        }
        await Settle(disputes.Select(d => d.InvoiceLine.InvoiceId));
    }

    [HttpDelete]
    public async Task Delete(string org, [FromBody] List<int> disputeDetailIds)
    {
        var disputes = await Disputes(org, disputeDetailIds);
        Repo.DisputeDetails.RemoveRange(disputes);
        await Settle(disputes.Select(d => d.InvoiceLine.InvoiceId));
    }

    [HttpDelete("invoice")]
    public async Task DeleteInvoice(string org, [FromBody] List<int> invoiceSummaryIds)
    {
        var orgId = await OrgId(org);
        var disputes = await Repo.DisputeDetails.Include(d => d.InvoiceLine)
            .Where(d => d.OrgId == orgId && invoiceSummaryIds.Contains(d.InvoiceLine.InvoiceId)).ToListAsync();
        Repo.DisputeDetails.RemoveRange(disputes);
        await Settle(invoiceSummaryIds);
    }

    /// <summary>
    /// A dispute for each line, with the line's amounts; a status not given is NEW, and a new dispute
    /// is sent to its distributor at once (see Send).
    /// </summary>
    private async Task<List<DisputeDetail>> Raise(string org, List<int> lineIds, string reasonCode, string? comment, eDisputeDetailStatus status)
    {
        var orgId = await OrgId(org);
        if (!await Repo.DisputeCodes.AnyAsync(c => c.Code == reasonCode))
            throw new ArgumentException($"Unknown dispute reason {reasonCode}");
        var lines = await Repo.LineItems.Include(l => l.Invoice).ThenInclude(i => i.InvoiceFile).ThenInclude(f => f.Distributor)
            .Where(l => l.OrgId == orgId && lineIds.Contains(l.InvoiceLineId)).ToListAsync();
        var missing = lineIds.Except(lines.Select(l => l.InvoiceLineId)).ToList();
        if (missing.Count > 0)
            throw new AlsalioNotFoundException($"Line item {string.Join(", ", missing)} not found");

        var now = DateTime.UtcNow;
        var disputes = lines.Select(line => new DisputeDetail
        {
            InvoiceLine = line,
            InvoiceLineId = line.InvoiceLineId,
            JurisdictionId = line.Invoice.JurisdictionId,
            RecordTypeId = (eTaldazaRecordType)line.RecordTypeId,
            ReasonCode = reasonCode,
            ReasonComment = comment,
            AmountExclGst = line.AmountExclGst,
            GstAmount = line.GstAmount,
            AmountIncGst = line.AmountInclGst,
            GstIndicator = line.GstIndicator ?? string.Empty,
            StatusCode = Enum.IsDefined(status) ? status : eDisputeDetailStatus.NEW,
            CreateDate = DateOnly.FromDateTime(now),
            CreatedOnUtc = now,
            ModifiedOnUtc = now,
            OrgId = orgId,
        }).ToList();
        Repo.DisputeDetails.AddRange(disputes);
        await Settle(lines.Select(l => l.InvoiceId));
        await Send(org, disputes.Where(d => d.StatusCode == eDisputeDetailStatus.NEW).ToList());
        return disputes;
    }

    /// <summary>
    /// What the back end does with new disputes, in its plainest form: one CSV of them per distributor
    /// among its outgoing files (container "taldaza", "{org}/outgoing"), then each marked SENT (Raised).
    /// </summary>
    private async Task Send(string org, List<DisputeDetail> disputes)
    {
        foreach (var sent in disputes.GroupBy(d => d.InvoiceLine.Invoice.InvoiceFile.Distributor.DistributorCode))
        {
            using var text = new StringWriter();
            using (var csv = new CsvWriter(text, CultureInfo.InvariantCulture))
                csv.WriteRecords(sent.Select(d => new { d.DisputeDetailId, d.InvoiceLine.Invoice.InvoiceNumber, d.InvoiceLine.Invoice.Nmi,
                    d.InvoiceLine.LineIdentifier, d.ReasonCode, d.ReasonComment, d.AmountExclGst, d.GstAmount, d.AmountIncGst }));
            await Storage.UploadBytesAsync("taldaza", $"{org}/outgoing/Disputes_{sent.Key}_{DateTime.UtcNow:yyyyMMddHHmmssfff}.csv", Encoding.UTF8.GetBytes(text.ToString()));
            foreach (var dispute in sent)
                dispute.StatusCode = eDisputeDetailStatus.SENT;
        }
        await Repo.SaveChangesAsync();
    }

    /// <summary>
    /// Saves, then sets each invoice's dispute amounts and flag, and its lines' dispute status, from
    /// the disputes that stand (neither rejected nor cancelled).
    /// </summary>
    private async Task Settle(IEnumerable<int> invoiceIds)
    {
        await Repo.SaveChangesAsync();
        var ids = invoiceIds.Distinct().ToList();
        var invoices = await Repo.InvoiceSummaries.Include(i => i.InvoiceLineItems).ThenInclude(l => l.DisputeDetails)
            .Where(i => ids.Contains(i.InvoiceSummaryId)).ToListAsync();
        foreach (var invoice in invoices)
        {
            foreach (var line in invoice.InvoiceLineItems)
            {
                line.DisputeStatus = line.DisputeDetails.Count == 0 ? null
                    : line.DisputeDetails.Any(Stands) ? eDisputeStatus.OPEN
                    : line.DisputeDetails.All(d => d.StatusCode == eDisputeDetailStatus.CANCELLED) ? eDisputeStatus.CANC
                    : eDisputeStatus.CLSD;
            }
            var standing = invoice.InvoiceLineItems.SelectMany(l => l.DisputeDetails).Where(Stands).ToList();
            invoice.IsDispute = standing.Count > 0;
            invoice.DisputeAmountExclGst = standing.Sum(d => d.AmountExclGst);
            invoice.DisputeAmountGst = standing.Sum(d => d.GstAmount);
            invoice.DisputeAmountInclGst = standing.Sum(d => d.AmountIncGst);
        }
        await Repo.SaveChangesAsync();
    }

    private static bool Stands(DisputeDetail dispute) =>
        dispute.StatusCode is not (eDisputeDetailStatus.REJECTED or eDisputeDetailStatus.CANCELLED);

    private async Task<List<DisputeDetail>> Disputes(string org, IEnumerable<int> ids)
    {
        var orgId = await OrgId(org);
        var list = ids.ToList();
        return await Repo.DisputeDetails.Include(d => d.InvoiceLine)
            .Where(d => d.OrgId == orgId && list.Contains(d.DisputeDetailId)).ToListAsync();
    }

    /// <summary>
    /// Taldaza.SharedModel's item cast, with the line's invoice, rate and tariff codes it leaves out.
    /// </summary>
    private static DisputeDetailItemDto Item(DisputeDetail dispute)
    {
        var item = (DisputeDetailItemDto)dispute;
        item.InvoiceId = dispute.InvoiceLine.InvoiceId;
        item.NetworkRateCode = dispute.InvoiceLine.NetworkRateCode ?? string.Empty;
        item.TariffCode = dispute.InvoiceLine.TariffCode ?? string.Empty;
        item.JurisdictionCode = dispute.JurisdictionId?.ToString() ?? string.Empty;
        return item;
    }
}
