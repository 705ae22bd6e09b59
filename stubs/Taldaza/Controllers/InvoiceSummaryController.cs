// STAND-IN (Taldaza back end, see TaldazaRepo.cs): invoice summaries, as Taldaza.FrontEnd's IInvoiceSummary calls them.
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/invoicesummary")]
public class InvoiceSummaryController : TaldazaControllerBase
{
    /// <summary>
    /// The invoices list's filters: participant, search (invoice number or NMI), payment reference,
    /// due before and status.
    /// </summary>
    [HttpGet]
    public async Task<QueryResult<InvoiceSummaryItemDto>> List(string org, [FromQuery] InvoiceSummaryQueryDto query)
    {
        await new InvoiceSummaryQueryRequestValidator().ValidateAndThrowAsync(query);
        var invoices = Invoices(await OrgId(org));
        if (!string.IsNullOrEmpty(query.Distributor))
            invoices = invoices.Where(i => i.InvoiceFile.Distributor.DistributorCode == query.Distributor);
        if (!string.IsNullOrEmpty(query.PaymentReference))
            invoices = invoices.Where(i => i.RemittanceDetails.Any(r => r.PaymentReference == query.PaymentReference));
        if (query.DueBefore != null)
            invoices = invoices.Where(i => i.DueDate <= query.DueBefore);
        if (query.InvoiceSummaryStatus != null)
            invoices = invoices.Where(i => i.InvoiceSummaryStatusId == query.InvoiceSummaryStatus);
        if (!string.IsNullOrEmpty(query.Nmi))
            invoices = invoices.Where(i => i.Nmi == query.Nmi);
        if (!string.IsNullOrEmpty(query.InvoiceNumber))
            invoices = invoices.Where(i => i.InvoiceNumber == query.InvoiceNumber);
        var list = await invoices.ToListAsync();
        var items = InvoiceSummaryItemDto.Select(list.Where(i => Matches(query.Search, i.InvoiceNumber, i.Nmi)).AsQueryable()).ToList();
        return Page(items, query);
    }

    /// <summary>
    /// One invoice by its invoice number (or unique invoice number), else by its id, with its lines,
    /// their disputes, its remittances and, as its related file, the stored file it came from.
    /// </summary>
    [HttpGet("{id}")]
    public async Task<InvoiceSummaryDataDto> Data(string org, string id)
    {
        var invoices = Invoices(await OrgId(org)).Include(i => i.InvoiceFile.File);
        var invoice = await invoices.FirstOrDefaultAsync(i => i.InvoiceNumber == id || i.UniqueInvoiceNumber == id)
                      ?? (int.TryParse(id, out var invoiceId) ? await invoices.FirstOrDefaultAsync(i => i.InvoiceSummaryId == invoiceId) : null)
                      ?? throw new AlsalioNotFoundException($"Invoice {id} not found");
        var data = (InvoiceSummaryDataDto)invoice;
        data.RelatedFiles = FileItems([invoice.InvoiceFile.File]);
        return data;
    }

    /// <summary>
    /// Per distributor (named by its code, which the home page's card links the invoice list by): the
    /// invoices still to pay, the next due date, the amount due (incl. GST, less what is remitted) and
    /// the amount in dispute.
    /// </summary>
    [HttpGet("orgsummary")]
    public async Task<List<OrgInvoiceDistributorSummaryDto>> OrgSummary(string org)
    {
        var orgId = await OrgId(org);
        var distributors = await Repo.Distributors.Where(d => d.OrgId == orgId).OrderBy(d => d.Name).ToListAsync();
        var invoices = await Repo.InvoiceSummaries.Where(i => i.OrgId == orgId).Include(i => i.InvoiceFile).AsNoTracking().ToListAsync();
        return distributors.Select(d =>
        {
            var due = invoices.Where(i => i.InvoiceFile.DistributorId == d.DistributorId && IsDue(i)).ToList();
            return new OrgInvoiceDistributorSummaryDto
            {
                DistributorName = d.DistributorCode ?? d.Name ?? string.Empty,
                InvoicesDue = due.Count,
                NextDueDate = due.Min(i => i.DueDate),
                DueAmount = due.Sum(i => i.AmountInclGst - i.RemittanceAmountInclGst),
                DisputedAmount = due.Sum(i => i.DisputeAmountInclGst),
            };
        }).ToList();
    }

    private static bool IsDue(InvoiceSummary invoice) =>
        invoice.AmountInclGst - invoice.RemittanceAmountInclGst != 0
        && invoice.InvoiceSummaryStatusId is not (eTaldazaInvoiceStatus.Cancelled or eTaldazaInvoiceStatus.Closed or eTaldazaInvoiceStatus.Duplicate);

    private IQueryable<InvoiceSummary> Invoices(int orgId) =>
        Repo.InvoiceSummaries.Where(i => i.OrgId == orgId)
            .Include(i => i.InvoiceFile).ThenInclude(f => f.Distributor)
            .Include(i => i.InvoiceLineItems).ThenInclude(l => l.DisputeDetails)
            .Include(i => i.InvoiceLineItems).ThenInclude(l => l.Uom)
            .Include(i => i.RemittanceDetails).ThenInclude(r => r.Distributor)
            .AsSplitQuery().AsNoTracking();
}
