// STAND-IN (Taldaza back end, see TaldazaRepo.cs): reconciliation of the stored Taldaza lines against
// the billing invoice lines that Portal.Service's InvoiceDataProvider reads, as Taldaza.FrontEnd's IReconciliationResult calls it.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Taldaza.SharedModel.Consts;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Extensions;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza.Controllers;

[Route("api/org/{org}/taldaza/reconciliation")]
public class ReconciliationController : TaldazaControllerBase
{
    /// <summary>
    /// The key of the provider whose SQL Server statements (the time series) run on the SQL Server
    /// named by a setting; the unkeyed one reads the billing lines through the portal's database.
    /// </summary>
    public const string SqlServerBilling = "SqlServer";

    private const string NetworkCharges = "Network Charges";

    private IInvoiceDataProvider Billing => HttpContext.RequestServices.GetRequiredService<IInvoiceDataProvider>();

    [HttpGet]
    public async Task<QueryResult<ReconciliationResultItemDto>> List(string org, [FromQuery] ReconciliationResultQueryDto query) =>
        Page((await Reconcile(await OrgId(org), query)).Select(r => new ReconciliationResultItemDto
        {
            ResultId = r.Line.InvoiceLineId,
            TaldazaLineItemId = r.Line.InvoiceLineId,
            BillingInvoiceLineItemId = r.Billed.FirstOrDefault()?.InvoiceLineItemId,
            IsBillingGrouped = r.Billed.Count > 1,
            ReconciliationMethod = r.Method,
            Diff = r.Diff,
            IsDispute = r.Line.DisputeDetails.Count > 0,
            TaldazaInvoiceLineItem = (TaldazaInvoiceLineItemDto)r.Line,
            BillingInvoiceLineItem = r.Billed.FirstOrDefault(),
            Nmi = r.Line.Invoice.Nmi ?? string.Empty,
            DistributorCode = r.Line.Invoice.InvoiceFile.Distributor.DistributorCode ?? string.Empty,
            TaldazaInvoiceNumber = r.Line.Invoice.InvoiceNumber ?? string.Empty,
        }), query);

    [HttpGet("grouped")]
    public async Task<QueryResult<ReconciliationResultMultiGroupedDto>> Grouped(string org, [FromQuery] ReconciliationResultQueryDto query) =>
        Page((await Reconcile(await OrgId(org), query)).Select(r => new ReconciliationResultMultiGroupedDto
        {
            GroupId = r.Line.InvoiceLineId,
            ReconciliationMethod = r.Method,
            DistributorCode = r.Line.Invoice.InvoiceFile.Distributor.DistributorCode ?? string.Empty,
            Nmi = r.Line.Invoice.Nmi ?? string.Empty,
            TaldazaLineItemIds = [r.Line.InvoiceLineId],
            TaldazaInvoiceNumbers = [r.Line.Invoice.InvoiceNumber ?? string.Empty],
            BillingLineItemIds = r.Billed.Select(b => b.InvoiceLineItemId).ToList(),
            BillingInvoiceLineItems = r.Billed,
            TaldazaInvoiceLineItems = [(TaldazaInvoiceLineItemDto)r.Line],
        }), query);

    /// <summary>
    /// Per NMI: the Taldaza lines against all the billing lines of the NMI for the period, in
    /// quantity and amount, the amounts split into energy (kWh), demand (kVA, kW) and the rest.
    /// </summary>
    [HttpGet("groupednmi")]
    public async Task<QueryResult<ReconResultsNmiDto>> GroupedNmi(string org, [FromQuery] ReconciliationResultQueryDto query)
    {
        var results = await Reconcile(await OrgId(org), query);
        return Page(results.GroupBy(r => r.Line.Invoice.Nmi ?? string.Empty).Select(nmi =>
        {
            var lines = nmi.Select(r => r.Line).ToList();
            var billed = nmi.First().NmiBilled;
            return new ReconResultsNmiDto
            {
                Nmi = nmi.Key,
                TaldazaInvoiceNumbers = lines.Select(l => l.Invoice.InvoiceNumber ?? string.Empty).Distinct().ToList(),
                TaldazaQuantity = lines.Sum(l => l.Quantity),
                BilledQuantity = billed.Sum(b => b.QuantityPrecise),
                TaldazaTotal = lines.Sum(l => l.AmountExclGst),
                BilledTotal = billed.Sum(b => b.Total),
                TaldazaEnergy = lines.Where(l => IsEnergy(l.Uom?.Description)).Sum(l => l.AmountExclGst),
                BilledEnergy = billed.Where(b => IsEnergy(b.QuantityUnit)).Sum(b => b.Total),
                TaldazaDemand = lines.Where(l => IsDemand(l.Uom?.Description)).Sum(l => l.AmountExclGst),
                BilledDemand = billed.Where(b => IsDemand(b.QuantityUnit)).Sum(b => b.Total),
                TaldazaOther = lines.Where(l => !IsEnergy(l.Uom?.Description) && !IsDemand(l.Uom?.Description)).Sum(l => l.AmountExclGst),
                BilledOther = billed.Where(b => !IsEnergy(b.QuantityUnit) && !IsDemand(b.QuantityUnit)).Sum(b => b.Total),
            };
        }), query);
    }

    /// <summary>
    /// The distributor's Taldaza amounts (excl. GST) by the lines' period end, beside the billed
    /// network (or, for a meter data provider, metering) amounts by date from the billing system.
    /// </summary>
    [HttpGet("timeseries")]
    public async Task<List<ReconciliationTimeSeriesDto>> TimeSeries(string org, [FromQuery] ReconciliationTimeSeriesQueryDto query)
    {
        var orgId = await OrgId(org);
        var from = DateOnly.FromDateTime(query.FromDate ?? DateTime.Today.AddMonths(-3));
        var to = DateOnly.FromDateTime(query.ToDate ?? DateTime.Today);
        var distributor = await Repo.Distributors.FirstOrDefaultAsync(d => d.OrgId == orgId && d.DistributorCode == query.Distributor);
        var lines = await Repo.LineItems
            .Where(l => l.OrgId == orgId && l.Invoice.InvoiceFile.Distributor.DistributorCode == query.Distributor)
            .Where(l => l.PeriodEnd >= from && l.PeriodEnd <= to)
            .AsNoTracking().ToListAsync();

        var billing = HttpContext.RequestServices.GetRequiredKeyedService<IInvoiceDataProvider>(SqlServerBilling);
        var fromDate = from.ToDateTime(TimeOnly.MinValue);
        var toDate = to.ToDateTime(TimeOnly.MinValue);
        var billed = distributor?.Type == eTaldazaParticipantType.MeterDataProvider
            ? await billing.GetMeeteringAmountsTimeSeriesForMdp(query.Distributor,
                lines.Select(l => l.TariffCode ?? string.Empty).Distinct().ToList(), fromDate, toDate)
            : await billing.GetNetworkAmountsTimeSeriesForLnsp(query.Distributor, fromDate, toDate);

        var taldaza = lines.GroupBy(l => l.PeriodEnd!.Value.ToDateTime(TimeOnly.MinValue)).ToDictionary(g => g.Key, g => g.Sum(l => l.AmountExclGst));
        var billedByDate = billed.Where(b => b.Date.Date <= toDate).GroupBy(b => b.Date.Date).ToDictionary(g => g.Key, g => g.Sum(b => b.Value));
        return taldaza.Keys.Union(billedByDate.Keys).Order().Select(date => new ReconciliationTimeSeriesDto
        {
            Date = date,
            TaldazaValue = taldaza.GetValueOrDefault(date),
            BilledValue = billedByDate.GetValueOrDefault(date),
        }).ToList();
    }

    private record LineResult(InvoiceLineItem Line, List<InvoiceLineItemDto> Billed, List<InvoiceLineItemDto> NmiBilled, eReconciliationMethod Method, decimal Diff);

    /// <summary>
    /// Each Taldaza line of the invoices the query selects (participant, search by invoice number or
    /// NMI, invoice and due date, period, MDP) against the billing lines of its NMI whose period
    /// overlaps the line's: those of the same tariff reconcile it by total (Tariff), else by quantity
    /// (Qty), else by rate (Rate); without one of its tariff, a billing line of the same total
    /// (within Taldaza.SharedModel's threshold) reconciles it (Total); otherwise it stays unreconciled. Diff is the
    /// line's amount less the billed total (excl. GST). Then the query's result filters.
    /// </summary>
    private async Task<List<LineResult>> Reconcile(int orgId, ReconciliationResultQueryDto query)
    {
        var invoices = Repo.InvoiceSummaries.Where(i => i.OrgId == orgId);
        if (!string.IsNullOrEmpty(query.DistributorCode))
            invoices = invoices.Where(i => i.InvoiceFile.Distributor.DistributorCode == query.DistributorCode);
        if (query.IssueDate != null)
            invoices = invoices.Where(i => i.InvoiceDate == query.IssueDate);
        if (query.DueDate != null)
            invoices = invoices.Where(i => i.DueDate == query.DueDate);
        if (query.IsMdp != null)
            invoices = invoices.Where(i => i.IsMdpInvoice == query.IsMdp);
        if (query.PeriodStartDate != null)
            invoices = invoices.Where(i => i.PeriodEnd >= DateOnly.FromDateTime(query.PeriodStartDate.Value));
        if (query.PeriodToDate != null)
            invoices = invoices.Where(i => i.PeriodStart <= DateOnly.FromDateTime(query.PeriodToDate.Value));
        var selected = (await invoices
                .Include(i => i.InvoiceFile).ThenInclude(f => f.Distributor)
                .Include(i => i.InvoiceLineItems).ThenInclude(l => l.DisputeDetails)
                .Include(i => i.InvoiceLineItems).ThenInclude(l => l.Uom)
                .AsSplitQuery().AsNoTracking().ToListAsync())
            .Where(i => Matches(query.Search, i.InvoiceNumber, i.Nmi)).ToList();

        var results = new List<LineResult>();
        foreach (var nmi in selected.GroupBy(i => i.Nmi ?? string.Empty))
        {
            var lines = nmi.SelectMany(i => i.InvoiceLineItems).OrderBy(l => l.InvoiceLineId).ToList();
            var from = nmi.Min(i => i.PeriodStart) ?? DateOnly.MinValue;
            var to = nmi.Max(i => i.PeriodEnd) ?? DateOnly.MaxValue;
            var billed = await Billing.GetInvoiceLineItems(nmi.Key, from.ToDateTime(TimeOnly.MinValue), to.ToDateTime(TimeOnly.MinValue),
                nmi.Any(i => i.IsMdpInvoice) ? string.Empty : NetworkCharges);
            var used = new HashSet<int>();
            foreach (var line in lines)
                results.Add(Match(line, billed, used));
        }

        return results.Where(r =>
            (query.ReconMethod == null || r.Method == query.ReconMethod)
            && (query.IsReconciled == null || (r.Method != eReconciliationMethod.None) == query.IsReconciled)
            && (query.IsDispute == null || (r.Line.DisputeDetails.Count > 0) == query.IsDispute)
            && (query.DiffGreaterThan == null || Math.Abs(r.Diff) > query.DiffGreaterThan)).ToList();
    }

    private static LineResult Match(InvoiceLineItem line, List<InvoiceLineItemDto> billed, HashSet<int> used)
    {
        var start = (line.PeriodStart ?? line.ChargeDate ?? line.Invoice.PeriodStart ?? DateOnly.MinValue).ToDateTime(TimeOnly.MinValue);
        var end = (line.PeriodEnd ?? line.ChargeDate ?? line.Invoice.PeriodEnd ?? DateOnly.MaxValue).ToDateTime(TimeOnly.MinValue);
        var inPeriod = billed.Where(b => b.FromDate.Date <= end && b.ToDate.Date >= start).ToList();
        var sameTariff = inPeriod.Where(b => !string.IsNullOrEmpty(line.TariffCode)
                                             && string.Equals(b.TariffCode, line.TariffCode, StringComparison.OrdinalIgnoreCase)).ToList();
        eReconciliationMethod method;
        if (sameTariff.Count > 0)
        {
            var total = sameTariff.Sum(b => b.Total);
            method = line.AmountExclGst.IsWithinThreshold(total) ? eReconciliationMethod.Tariff
                : line.Quantity.IsWithinThreshold(sameTariff.Sum(b => b.QuantityPrecise)) ? eReconciliationMethod.Qty
                : line.Rate.IsWithinThreshold(sameTariff[0].Rate) ? eReconciliationMethod.Rate
                : eReconciliationMethod.None;
            return new LineResult(line, sameTariff, billed, method, line.AmountExclGst - total);
        }

        var sameTotal = inPeriod.FirstOrDefault(b => !used.Contains(b.InvoiceLineItemId) && line.AmountExclGst.IsWithinThreshold(b.Total));
        if (sameTotal != null)
        {
            used.Add(sameTotal.InvoiceLineItemId);
            return new LineResult(line, [sameTotal], billed, eReconciliationMethod.Total, line.AmountExclGst - sameTotal.Total);
        }
        return new LineResult(line, [], billed, eReconciliationMethod.None, line.AmountExclGst);
    }

    private static bool IsEnergy(string? unit) => string.Equals(unit?.Trim(), TaldazaConsts.VolumeUom, StringComparison.OrdinalIgnoreCase);

    private static bool IsDemand(string? unit) =>
        string.Equals(unit?.Trim(), TaldazaConsts.DemandUomKva, StringComparison.OrdinalIgnoreCase)
        || string.Equals(unit?.Trim(), TaldazaConsts.DemandUomKw, StringComparison.OrdinalIgnoreCase);
}
