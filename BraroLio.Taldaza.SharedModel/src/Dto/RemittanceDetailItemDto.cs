/*
 * Projects RemittanceDetail rows into list-item DTOs inside an IQueryable expression, so the query
 * provider turns the mapping into part of the query instead of running it on loaded entities. The
 * projection adds the invoice number, invoice dates, NMI and checksum from the invoice, the
 * distributor code, and the invoice line identifier.
 */
using System.Linq.Expressions;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailItemDto: RemittanceDetailBaseDto
{
    public string? InvoiceNumber { get; set; }
    public DateOnly? InvoiceDueDate { get; set; }
    public DateOnly? InvoiceIssueDate { get; set; }
    
    public int RemittanceTaldazaFileId { get; set; }
    /// <summary>
    /// Defaults to empty, and the projection also maps a missing invoice line to empty, so callers
    /// get an empty string rather than null.
    /// </summary>
    public string LineIdentifier { get; set; } = string.Empty;

    /// <summary>
    /// Returns a deferred query that runs only when the caller enumerates it, so filters, ordering
    /// and paging added later stay in the same query.
    /// </summary>
    public static IQueryable<RemittanceDetailItemDto> Select(IQueryable<RemittanceDetail> source)
    {
        return source
            .Select(v => new RemittanceDetailItemDto
            {
                RemittanceDetailId = v.RemittanceDetailId,
                OrgId = v.OrgId,
                RemittanceFileId = v.RemittanceFileId,
                InvoiceId = v.InvoiceId,
                JurisdictionId = v.JurisdictionId,
                PaymentDate = v.PaymentDate,
                PaymentReference = v.PaymentReference,
                AmountPaidExclGst = v.AmountPaidExclGst,
                AmountPaidGst = v.AmountPaidGst,
                AmountPaidIclGst = v.AmountPaidIclGst,
                RemittanceDetailStatusId = v.RemittanceDetailStatusId,
                InvoiceDueDate = v.Invoice.DueDate,
                InvoiceIssueDate = v.Invoice.InvoiceDate,
                InvoiceNumber = v.Invoice.InvoiceNumber,
                DistributorId = v.DistributorId,
                DistributorCode = v.Distributor.DistributorCode,
                CreatedOnUtc = v.CreatedOnUtc,
                ModifiedOn = v.ModifiedOn,
                Nmi = v.Invoice.Nmi,
                NmiChecksum = v.Invoice.Checksum,
                IsCommitted = v.IsCommitted,
                LineIdentifier = v.InvoiceLine != null ? v.InvoiceLine.LineIdentifier : string.Empty
            });
    }
}
