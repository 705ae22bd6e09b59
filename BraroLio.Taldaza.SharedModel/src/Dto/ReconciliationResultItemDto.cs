/*
 * Extends the reconciliation result DTO with the TALDAZA line item, an optional billing line item,
 * the NMI, the distributor code and the invoice number, and builds these items from a query of
 * reconciliation results.
 */
using System.Linq;
using System.Linq.Expressions;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconciliationResultItemDto : ReconciliationResultDto
{
    public TaldazaInvoiceLineItemDto TaldazaInvoiceLineItem { get; set; } = new();
    public InvoiceLineItemDto? BillingInvoiceLineItem { get; set; }
    public string Nmi { get; set; } = string.Empty;
    public string DistributorCode { get; set; } = string.Empty;
    public string TaldazaInvoiceNumber { get; set; } = string.Empty;



    /// <summary>
    /// The projection is lazy: nothing runs until the caller enumerates, so filtering, sorting or
    /// paging added afterwards becomes part of the same query expression.
    /// </summary>
    public static IQueryable<ReconciliationResultItemDto> Select(IQueryable<ReconciliationResult> query)
    {
        // If the checklist has no invoice summary, the invoice number, NMI and distributor code
        // fall back to empty strings. A result is marked as disputed when its TALDAZA line item
        // has at least one dispute detail. Only the billing line item's id is filled here, not the
        // billing line item itself.
        return query.Select(x => new ReconciliationResultItemDto
        {
            ResultId = x.ResultId,
            TaldazaLineItemId = x.TaldazaLineItemId,
            BillingInvoiceLineItemId = x.InvoiceLineItemId,
            IsBillingGrouped = x.IsBillingGrouped,
            IsTaldazaGrouped = x.IsTaldazaGrouped,
            ReconciliationMethod = (eReconciliationMethod)x.ReconciliationMethod,
            InvoiceCheckListId = (int?)x.InvoiceCheckListId,
            TaldazaInvoiceLineItem = (TaldazaInvoiceLineItemDto)x.TaldazaLineItem,
            TaldazaInvoiceNumber = x.InvoiceCheckList!.InvoiceSummary == null ? string.Empty : x.InvoiceCheckList.InvoiceSummary.InvoiceNumber,
            Nmi = x.InvoiceCheckList.InvoiceSummary == null ? string.Empty : x.InvoiceCheckList.InvoiceSummary.Nmi,
            DistributorCode = x.InvoiceCheckList.InvoiceSummary == null? string.Empty : x.InvoiceCheckList.InvoiceSummary.InvoiceFile.Distributor.DistributorCode,
            Diff = x.Diff,
            IsDispute = x.TaldazaLineItem.DisputeDetails.Count > 0 ? true : false
        });
    }
}
