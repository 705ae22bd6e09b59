/*
 * Reads posted invoices and their line items from the core repository and shapes them into DTOs
 * for callers outside this assembly. The LINQ-based methods query the repository's invoice or
 * line-item sets, load the matching rows with their related entities, and then filter, project or
 * group them in memory. The two time-series methods instead run raw SQL through the repository's
 * database, with every value passed as a parameter. Apart from the repository given to the
 * constructor, nothing is kept between calls, so the methods can be called in any order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;

namespace BraroLio.Portal.Service;

/// <summary>
/// Data access implementation providing invoice retrieval for external modules.
/// Encapsulates the EF query so the data layer has no direct dependency on this assembly.
/// </summary>
public class InvoiceDataProvider : IInvoiceDataProvider
{
    /// <summary>
    /// Holds the only dependency. Every query in this class goes through it.
    /// </summary>
    private readonly ICoreRepo _repo;

    public InvoiceDataProvider(ICoreRepo coreRepo)
    {
        _repo = coreRepo;
    }

    /// <summary>
    /// Returns issued invoices for one site, with their line items. An empty list is returned when
    /// none match.
    /// </summary>
    public async Task<List<InvoiceDataDto>> GetInvoices(string nmi, DateTime fromDate, DateTime toDate)
    {
        // Two inclusive overlap tests select any invoice whose period touches the range. For
        // example, a period of 1–31 Jan matches a range of 15 Jan–15 Feb. Include loads the line
        // items in the same query, so the projection below does not run a query per invoice.
        var invoices = await _repo.Invoices.Items
            .Include(i => i.InvoiceLineItemInvoices)
            .Where(i => i.SiteRef == nmi && i.InvoiceStatus == BraroLio.Portal.Model.Entities.FinancialStatuses.Posted)
            .Where(i => i.PeriodFromDate <= toDate && i.PeriodToDate >= fromDate)
            .ToListAsync();

        // With no rows, this returns early and the projection below is skipped.
        if (invoices.Count == 0)
            return new List<InvoiceDataDto>();

        // Line items are copied field by field. ProductOrTariffCode fills both Product and
        // TariffCode, and a null ItemCode becomes an empty string.
        return invoices.Select(n => new InvoiceDataDto
        {
            InvoiceNumber = n.InvoiceNumber,
            AccountId = n.AccountId,
            SiteCode = n.SiteRef,
            PeriodFromDate = n.PeriodFromDate,
            PeriodToDate = n.PeriodToDate,
            IssueDate = n.IssueDate,
            Total = n.Total,
            Outstanding = n.Outstanding,
            DueDate = n.DueDate,
            LineItems = n.InvoiceLineItemInvoices.Select(l => new InvoiceLineItemDto
            {
                InvoiceLineItemId = l.InvoiceLineItemId,
                Line = l.LineNum,
                Product = l.ProductOrTariffCode,
                Description = l.BillText,
                QuantityPrecise = l.Qty,
                QuantityUnit = l.Uom,
                Rate = l.Rate,
                RateUnit = l.RateUom,
                Total = l.Total,
                Tax = l.Tax,
                TotalTax = l.TotalWithTax,
                TariffCode = l.ProductOrTariffCode,
                ItemCode = l.ItemCode ?? string.Empty
            }).ToList()
        }).ToList();
    }

    public async Task<List<InvoiceLineItemDto>> GetInvoiceLineItems(
        string nmi, DateTime fromDate, DateTime toDate, string category = "")
    {
        // Uses the same site, status and period-overlap filter as GetInvoices, but all line items
        // are loaded before the category filter is applied.
        var invoices = await _repo.Invoices.Items
            .Include(i => i.InvoiceLineItemInvoices)
            .Where(i => i.SiteRef == nmi && i.InvoiceStatus == BraroLio.Portal.Model.Entities.FinancialStatuses.Posted)
            .Where(i => i.PeriodFromDate <= toDate && i.PeriodToDate >= fromDate)
            .ToListAsync();

        if (invoices.Count == 0)
            return new List<InvoiceLineItemDto>();

        // An empty category means no filter. Any other value must match the item category exactly.
        var items = category != string.Empty
            ? invoices.SelectMany(i => i.InvoiceLineItemInvoices).Where(i => i.Category == category).ToList()
            : invoices.SelectMany(i => i.InvoiceLineItemInvoices).ToList();

        // Each entity is converted with the explicit InvoiceLineItemDto conversion, not with the
        // field mapping used in GetInvoices.
        return items.Select(n => (InvoiceLineItemDto)n).ToList();
    }

    /// <summary>
    /// An empty id list matches no rows and returns an empty list. An id that matches no line item
    /// is skipped, not reported.
    /// </summary>
    public async Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsByIds(List<int> ids)
    {
        // Include loads the parent invoice along with each line item, so the conversion below can
        // read invoice data without another query.
        var items = await _repo.InvoicesLineItems
            .Include(i => i.Invoice)
            .Where(i => ids.Contains(i.InvoiceLineItemId))
            .ToListAsync();

        return items.Select(n => (InvoiceLineItemDto)n).ToList();
    }

    /// <summary>
    /// Sums billable network-charge items on issued, non-voided invoices, per site and calendar day
    /// of the item end date.
    /// </summary>
    public async Task<List<BillingNmiLineItemsDto>> GetTaldazaInvoiceLineItemsByNmiForPeriod(
        List<string> nmis, DateTime fromDate, DateTime toDate)
    {
        // Every filter runs in the database. The date range tests each item's own ToDate,
        // inclusive at both ends, not the invoice period.
        var invoicesLineItems = await _repo.InvoicesLineItems
            .Include(i => i.Invoice)
            .Where(i => nmis.Contains(i.Invoice.SiteRef))
            .Where(i => i.Invoice.InvoiceStatus == BraroLio.Portal.Model.Entities.FinancialStatuses.Posted && !i.Invoice.IsVoided)
            .Where(i => i.Category == "Network Charges" && i.BillItem)
            .Where(i => i.ToDate >= fromDate && i.ToDate <= toDate)
            .ToListAsync();

        if (invoicesLineItems.Count == 0)
            return new List<BillingNmiLineItemsDto>();

        // Grouping uses the calendar date of ToDate, so items ending at different times on the
        // same day add up to one amount. For example, 10.00 and 5.50 on one site and day give a
        // single row of 15.50.
        return invoicesLineItems
            .GroupBy(g => new { g.Invoice.SiteRef, g.ToDate.Date })
            .Select(x => new BillingNmiLineItemsDto
            {
                Nmi = x.Key.SiteRef,
                Date = x.Key.Date,
                Amount = x.Sum(v => v.Total)
            }).ToList();
    }

    public async Task<List<BillingNmiLineItemsDto>> GetMdpInvoiceLineItemsByNmiForPeriod(
        List<string> nmis, List<string> mdpProducts, DateTime fromDate, DateTime toDate)
    {
        // Works like the network-charge query, except that items are picked by product code from
        // mdpProducts instead of by category.
        var invoicesLineItems = await _repo.InvoicesLineItems
            .Include(i => i.Invoice)
            .Where(i => nmis.Contains(i.Invoice.SiteRef))
            .Where(i => i.Invoice.InvoiceStatus == BraroLio.Portal.Model.Entities.FinancialStatuses.Posted && !i.Invoice.IsVoided)
            .Where(i => i.BillItem)
            .Where(i => mdpProducts.Contains(i.ProductOrTariffCode))
            .Where(i => i.ToDate >= fromDate && i.ToDate <= toDate)
            .ToListAsync();

        if (invoicesLineItems.Count == 0)
            return new List<BillingNmiLineItemsDto>();

        return invoicesLineItems
            .GroupBy(g => new { g.Invoice.SiteRef, g.ToDate.Date })
            .Select(x => new BillingNmiLineItemsDto
            {
                Nmi = x.Key.SiteRef,
                Date = x.Key.Date,
                Amount = x.Sum(v => v.Total)
            }).ToList();
    }

    /// <summary>
    /// Returns one row per distinct ToDate value, summed across every site where the given party
    /// holds the LNSP role, in date order.
    /// </summary>
    public async Task<List<BillingTimeSeriesDto>> GetNetworkAmountsTimeSeriesForLnsp(
        string lnsp, DateTime fromDate, DateTime toDate)
    {
        // The interpolated values become SQL parameters.
        FormattableString sql = $@"
                select ili.ToDate as Date, SUM(ili.Total) as Value from dbo.Invoices i
                left join RemoteSnowyBilling.StandingDataRoles sdr on i.SiteRef = sdr.Nmi
                left join dbo.InvoiceLineItems ili on i.InvoiceId = ili.InvoiceId
                where sdr.Role = 'LNSP' and sdr.Party = {lnsp}  and i.InvoiceStatus = 1 and i.IsVoided = 0
                and ili.Category = 'Network Charges' and ili.BillItem = 1 and ili.ToDate >= {fromDate} and ili.ToDate <= {toDate}
                group by ili.ToDate
                order by ili.ToDate ";

        return await _repo.Database.SqlQuery<BillingTimeSeriesDto>(sql).ToListAsync();
    }

    /// <summary>
    /// Unlike the LNSP query, the SQL text is built at run time because the number of product
    /// placeholders depends on the list length.
    /// </summary>
    public async Task<List<BillingTimeSeriesDto>> GetMeeteringAmountsTimeSeriesForMdp(
        string mdp, List<string> mdpProducts, DateTime fromDate, DateTime toDate)
    {
        // An empty product list becomes a single empty code, because IN() with nothing in it is
        // not valid SQL.
        var products = mdpProducts.Count == 0 ? new List<string> { string.Empty } : mdpProducts;
        // Index 0 is the party, so product placeholders start at 1. With two products this gives
        // "{1},{2}", and fromDate takes {3}.
        var productPlaceholders = string.Join(",", products.Select((_, index) => "{" + (index + 1) + "}"));
        // The order here must match the placeholder indices: party {0}, products {1}..{n},
        // fromDate {n+1}, toDate {n+2}. With two products, toDate is {4}.
        var arguments = new List<object> { mdp };
        arguments.AddRange(products);
        arguments.Add(fromDate);
        arguments.Add(toDate);

        // Only the placeholder indices are written into the text. The product codes themselves go
        // in the arguments array.
        string format = @"
                select ili.ToDate as Date, SUM(ili.Total) as Value from dbo.Invoices i
                left join RemoteSnowyBilling.StandingDataRoles sdr on i.SiteRef = sdr.Nmi
                left join dbo.InvoiceLineItems ili on i.InvoiceId = ili.InvoiceId
                where sdr.Role = 'MDP' and sdr.Party = {0}  and i.InvoiceStatus = 1 and i.IsVoided = 0
                and ili.ProductOrTariffCode IN(" + productPlaceholders + @") and ili.BillItem = 1 and ili.ToDate >= {" + (products.Count + 1) + @"} and ili.ToDate <= {" + (products.Count + 2) + @"}
                group by ili.ToDate
                order by ili.ToDate ";

        // Built as a FormattableString so each argument is sent as a parameter rather than written
        // into the text.
        FormattableString sql = FormattableStringFactory.Create(format, arguments.ToArray());

        return await _repo.Database.SqlQuery<BillingTimeSeriesDto>(sql).ToListAsync();
    }
}
