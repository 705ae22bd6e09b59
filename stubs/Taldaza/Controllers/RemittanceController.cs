// STAND-IN (Taldaza back end, see TaldazaRepo.cs): remittances (payments to a distributor for its
// invoices), as Taldaza.FrontEnd's ITaldazaRemittanceDetailSummary calls them.
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/remittancesummary")]
public class RemittanceController : TaldazaControllerBase
{
    [HttpGet]
    public async Task<QueryResult<RemittanceDetailSummaryItemDto>> List(string org, [FromQuery] RemittanceDetailSummaryQueryDto query)
    {
        var orgId = await OrgId(org);
        var summaries = Repo.RemittanceSummaries.Where(s => s.OrgId == orgId);
        if (!string.IsNullOrEmpty(query.DistributorCode))
            summaries = summaries.Where(s => s.Distributor.DistributorCode == query.DistributorCode);
        if (query.RemittanceSummaryId != null)
            summaries = summaries.Where(s => s.RemittanceSummaryId == query.RemittanceSummaryId);
        if (query.PaymentDate != null)
            summaries = summaries.Where(s => s.PaymentDate == query.PaymentDate);
        if (!string.IsNullOrEmpty(query.PaymentReference))
            summaries = summaries.Where(s => s.PaymentReference == query.PaymentReference);
        var items = await RemittanceDetailSummaryItemDto.Select(summaries.OrderByDescending(s => s.RemittanceSummaryId)).ToListAsync();
        return Page(items.Where(s => Matches(query.Search, s.PaymentReference, s.DistributorCode)), query);
    }

    /// <summary>
    /// The distributor's invoices due by the date with an amount left to pay, as drafts to allocate.
    /// </summary>
    [HttpGet("draft/{distributorId:int}")]
    public async Task<List<RemittanceDetailDraftDto>> Draft(string org, int distributorId, DateTime dueDate)
    {
        var orgId = await OrgId(org);
        var due = DateOnly.FromDateTime(dueDate);
        var invoices = await Repo.InvoiceSummaries
            .Where(i => i.OrgId == orgId && i.InvoiceFile.DistributorId == distributorId && i.DueDate <= due)
            .Where(i => i.InvoiceSummaryStatusId != eTaldazaInvoiceStatus.Cancelled && i.InvoiceSummaryStatusId != eTaldazaInvoiceStatus.Closed
                        && i.InvoiceSummaryStatusId != eTaldazaInvoiceStatus.Duplicate)
            .Include(i => i.RemittanceDetails)
            .Include(i => i.InvoiceLineItems).ThenInclude(l => l.DisputeDetails)
            .OrderBy(i => i.DueDate).AsSplitQuery().AsNoTracking().ToListAsync();
        return invoices.Select(i => (RemittanceDetailDraftDto)i).Where(d => d.AmountIclGst - d.AmountRemittedIclGst != 0).ToList();
    }

    /// <summary>
    /// A draft remittance of the allocations: one remittance detail per invoice, the invoice's
    /// remitted amounts raised by it. The payment reference is the org's own and unique.
    /// </summary>
    [HttpPost]
    public async Task<RemittanceDetailSummaryDataDto> Create(string org, RemittanceDetailSummaryCreateDto item)
    {
        await new RemittanceDetailSummaryCreateDtoValidator().ValidateAndThrowAsync(item);
        var orgId = await OrgId(org);
        var distributor = await Repo.Distributors.FirstOrDefaultAsync(d => d.OrgId == orgId && d.DistributorId == item.DistributorId)
                          ?? throw new AlsalioNotFoundException($"Distributor {item.DistributorId} not found");
        if (await Repo.RemittanceSummaries.AnyAsync(s => s.OrgId == orgId && s.PaymentReference == item.PaymentReference))
            throw new ArgumentException($"Payment reference {item.PaymentReference} is taken");
        var invoiceIds = item.InvoiceAllocations.Select(a => a.InvoiceSummaryId).ToList();
        var invoices = await Repo.InvoiceSummaries.Include(i => i.RemittanceDetails).Include(i => i.InvoiceFile)
            .Where(i => i.OrgId == orgId && invoiceIds.Contains(i.InvoiceSummaryId)).ToListAsync();
        if (invoices.Count != invoiceIds.Distinct().Count() || invoices.Any(i => i.InvoiceFile.DistributorId != distributor.DistributorId))
            throw new ArgumentException("Each allocation must name an invoice of the distributor");

        var now = DateTime.UtcNow;
        var summary = new RemittanceDetailSummary
        {
            PaymentDate = item.PaymentDate,
            Distributor = distributor,
            PaymentReference = item.PaymentReference,
            CreatedBy = UserName,
            CreatedOnUtc = now,
            OrgId = orgId,
            Note = string.Empty,
            Status = eRemittanceSummaryStatus.Draft,
            IsDisputeExcluded = item.IsDisputeExcluded,
            IsCreditExcluded = item.IsCreditExcluded,
        };
        foreach (var allocation in item.InvoiceAllocations)
        {
            var invoice = invoices.First(i => i.InvoiceSummaryId == allocation.InvoiceSummaryId);
            summary.RemittanceDetails.Add(new RemittanceDetail
            {
                Invoice = invoice,
                InvoiceLineId = allocation.InvoiceLineItemId,
                Distributor = distributor,
                JurisdictionId = invoice.JurisdictionId ?? eTaldazaJurisdictionCode.Unkown,
                PaymentDate = item.PaymentDate,
                PaymentReference = item.PaymentReference,
                AmountPaidExclGst = allocation.AmountPaidExclGst,
                AmountPaidGst = allocation.AmountPaidGst,
                AmountPaidIclGst = allocation.AmountPaidInclGst,
                RemittanceDetailStatusId = eRemittanceStatus.Draft,
                CreatedOnUtc = now,
                OrgId = orgId,
            });
        }
        summary.RemittanceDetailCount = summary.RemittanceDetails.Count;
        summary.TotalAmountPaidExclGst = summary.RemittanceDetails.Sum(d => d.AmountPaidExclGst);
        summary.TotalAmountPaidGst = summary.RemittanceDetails.Sum(d => d.AmountPaidGst);
        summary.TotalAmountPaidIclGst = summary.RemittanceDetails.Sum(d => d.AmountPaidIclGst);
        Repo.RemittanceSummaries.Add(summary);
        await Repo.SaveChangesAsync();
        invoices.ForEach(Settle);
        await Repo.SaveChangesAsync();
        if (item.IsCommitted)
            await Commit(org, [summary.RemittanceSummaryId]);
        return (RemittanceDetailSummaryDataDto)summary;
    }

    [HttpPost("commit")]
    public async Task Commit(string org, List<int> remittanceSummaryIds) =>
        await Move(org, remittanceSummaryIds, eRemittanceSummaryStatus.Committed, eRemittanceStatus.Committed);

    [HttpPost("cancel")]
    public async Task Cancel(string org, List<int> remittanceSummaryIds) =>
        await Move(org, remittanceSummaryIds, eRemittanceSummaryStatus.Cancelled, eRemittanceStatus.Cancelled);

    /// <summary>
    /// The remittance with its invoices' totals, the disputed amounts, the distributor, and one
    /// journal line of the paid amounts, unmapped (no account codes are kept) with its line items.
    /// </summary>
    [HttpGet("print/{reference}")]
    public async Task<RemittanceDetailSummaryPrintDto> Print(string org, string reference)
    {
        var orgId = await OrgId(org);
        var summary = await Repo.RemittanceSummaries.Where(s => s.OrgId == orgId && s.PaymentReference == reference)
                          .Include(s => s.Distributor)
                          .Include(s => s.RemittanceDetails).ThenInclude(d => d.Invoice).ThenInclude(i => i.InvoiceLineItems)
                          .AsSplitQuery().AsNoTracking().FirstOrDefaultAsync()
                      ?? throw new AlsalioNotFoundException($"Remittance {reference} not found");
        var invoices = summary.RemittanceDetails.Select(d => d.Invoice).DistinctBy(i => i.InvoiceSummaryId).ToList();
        var data = (RemittanceDetailSummaryDataDto)summary;
        return new RemittanceDetailSummaryPrintDto
        {
            RemittanceSummaryId = data.RemittanceSummaryId,
            PaymentDate = data.PaymentDate,
            DistributorId = data.DistributorId,
            DistributorCode = data.DistributorCode,
            IsComitted = data.IsComitted,
            Status = data.Status,
            PaymentReference = data.PaymentReference,
            TotalAmountPaidExclGst = data.TotalAmountPaidExclGst,
            TotalAmountPaidGst = data.TotalAmountPaidGst,
            TotalAmountPaidIclGst = data.TotalAmountPaidIclGst,
            InvoiceSummaryCount = data.InvoiceSummaryCount,
            Note = summary.Note,
            CreatedOnUtc = data.CreatedOnUtc,
            CreatedBy = data.CreatedBy,
            ModifiedOn = data.ModifiedOn,
            ModifiedBy = data.ModifiedBy,
            InvoiceAmountExclGst = invoices.Sum(i => i.AmountExclGst),
            InvoiceAmountGst = invoices.Sum(i => i.GstPayable),
            InvoiceAmountIclGst = invoices.Sum(i => i.AmountInclGst),
            DisputeAmountExclGst = invoices.Sum(i => i.DisputeAmountExclGst),
            DisputeAmountGst = invoices.Sum(i => i.DisputeAmountGst),
            DisputeAmountIclGst = invoices.Sum(i => i.DisputeAmountInclGst),
            DistributorName = summary.Distributor.Name ?? string.Empty,
            DistributorAbn = summary.Distributor.Abn ?? string.Empty,
            GlItems =
            [
                new RemittanceDetailSummaryPrintGLItemsDto
                {
                    Description = $"Network charges {summary.Distributor.DistributorCode}",
                    LineItemIds = invoices.SelectMany(i => i.InvoiceLineItems).Select(l => l.InvoiceLineId).ToList(),
                    Amount = data.TotalAmountPaidExclGst,
                    AmountGst = data.TotalAmountPaidGst,
                    AmountInclGst = data.TotalAmountPaidIclGst,
                },
            ],
        };
    }

    /// <summary>
    /// Moves drafts (and, to cancel, committed ones) with their details to the status, then sets the
    /// invoices' remitted amounts and status again.
    /// </summary>
    private async Task Move(string org, List<int> ids, eRemittanceSummaryStatus status, eRemittanceStatus detailStatus)
    {
        var orgId = await OrgId(org);
        var summaries = await Repo.RemittanceSummaries
            .Include(s => s.RemittanceDetails).ThenInclude(d => d.Invoice).ThenInclude(i => i.RemittanceDetails)
            .Where(s => s.OrgId == orgId && ids.Contains(s.RemittanceSummaryId)).ToListAsync();
        foreach (var summary in summaries.Where(s => s.Status == eRemittanceSummaryStatus.Draft
                                                     || (s.Status == eRemittanceSummaryStatus.Committed && status == eRemittanceSummaryStatus.Cancelled)))
        {
            summary.Status = status;
            summary.IsComitted = status == eRemittanceSummaryStatus.Committed;
            summary.ModifiedBy = UserName;
            summary.ModifiedOn = DateTime.UtcNow;
            foreach (var detail in summary.RemittanceDetails)
            {
                detail.RemittanceDetailStatusId = detailStatus;
                detail.IsCommitted = summary.IsComitted;
                detail.ModifiedOn = summary.ModifiedOn;
            }
        }
        summaries.SelectMany(s => s.RemittanceDetails).Select(d => d.Invoice).Distinct().ToList().ForEach(Settle);
        await Repo.SaveChangesAsync();
    }

    /// <summary>
    /// The invoice's remitted amounts from its remittance details that are not cancelled; its status
    /// from them: paid (committed) or remittance created, in full or in part, or back to new.
    /// </summary>
    private static void Settle(InvoiceSummary invoice)
    {
        var details = invoice.RemittanceDetails.Where(d => d.RemittanceDetailStatusId != eRemittanceStatus.Cancelled).ToList();
        invoice.RemittanceAmountExclGst = details.Sum(d => d.AmountPaidExclGst);
        invoice.RemittanceAmountGst = details.Sum(d => d.AmountPaidGst);
        invoice.RemittanceAmountInclGst = details.Sum(d => d.AmountPaidIclGst);
        var full = invoice.RemittanceAmountInclGst == invoice.AmountInclGst;
        var committed = details.Count > 0 && details.All(d => d.RemittanceDetailStatusId == eRemittanceStatus.Committed);
        invoice.InvoiceSummaryStatusId = details.Count == 0 ? eTaldazaInvoiceStatus.New
            : committed ? (full ? eTaldazaInvoiceStatus.Paid : eTaldazaInvoiceStatus.PartiallyPaid)
            : full ? eTaldazaInvoiceStatus.RemittanceCreated : eTaldazaInvoiceStatus.PartiallyRemitted;
    }
}
