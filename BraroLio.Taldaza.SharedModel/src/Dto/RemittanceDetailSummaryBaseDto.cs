/*
 * Holds the fields of a remittance summary that several views share, with two ways to fill them
 * from the RemittanceDetailSummary model. The data variant copies one loaded model in memory
 * through an explicit conversion. The item variant returns a query projection, so its mapping runs
 * as part of the query when that query is enumerated. Both read the distributor code through the
 * Distributor navigation and carry the model's RemittanceDetailCount as InvoiceSummaryCount.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailSummaryBaseDto
{
    public int RemittanceSummaryId { get; set; }
    
    public int? RemittanceFileId { get; set; }
    public int? TaldazaFileId { get; set; }
    
    public DateOnly PaymentDate { get; set; }

    public int DistributorId { get; set; }
    public string DistributorCode { get; set; }
    /*
     * whether this load is committed
     */
    public bool IsComitted { get; set; }

    public eRemittanceSummaryStatus Status { get; set; }
    public string PaymentReference { get; set; } = string.Empty;
    
    public decimal TotalAmountPaidExclGst { get; set; }
    public decimal TotalAmountPaidGst { get; set; }
    public decimal TotalAmountPaidIclGst { get; set; }

    public int InvoiceSummaryCount { get; set; }
    public string Note { get; set; } = string.Empty;
    
    public DateTime CreatedOnUtc { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
    public string? CreatedBy  { get; set; }
}

public class RemittanceDetailSummaryDataDto: RemittanceDetailSummaryBaseDto
{
    /// <summary>
    /// Reads v.Distributor.DistributorCode, so the Distributor navigation must be loaded; a null
    /// Distributor throws a NullReferenceException. Note is not copied and keeps its empty-string
    /// default.
    /// </summary>
    public static explicit operator RemittanceDetailSummaryDataDto(RemittanceDetailSummary v)
    {
        return new RemittanceDetailSummaryDataDto
        {
            DistributorCode = v.Distributor.DistributorCode,
            TaldazaFileId = v.TaldazaFileId,
            RemittanceFileId = v.RemittanceFileId,
            DistributorId = v.DistributorId,
            CreatedOnUtc = v.CreatedOnUtc,
            ModifiedOn = v.ModifiedOn,
            PaymentDate = v.PaymentDate,
            PaymentReference = v.PaymentReference,
            InvoiceSummaryCount = v.RemittanceDetailCount,
            IsComitted = v.IsComitted,
            TotalAmountPaidExclGst = v.TotalAmountPaidExclGst,
            TotalAmountPaidGst = v.TotalAmountPaidGst,
            TotalAmountPaidIclGst = v.TotalAmountPaidIclGst,
            CreatedBy = v.CreatedBy,
            RemittanceSummaryId = v.RemittanceSummaryId,
            Status = v.Status,
            ModifiedBy = v.ModifiedBy,
        };
    }
}

public class RemittanceDetailSummaryItemDto: RemittanceDetailSummaryBaseDto
{
    /// <summary>
    /// Display text worked out on each read rather than stored: true gives "Yes" and false gives
    /// "No".
    /// </summary>
    public string CommittedRemittance => IsComitted ? "Yes" : "No";
    /// <summary>
    /// Returns a deferred IQueryable, so nothing runs until it is enumerated. The query provider
    /// turns the lambda into its own query, so Distributor.DistributorCode is read inside that
    /// query rather than from a loaded navigation. Unlike the explicit conversion, this projection
    /// copies Note.
    /// </summary>
    public static IQueryable<RemittanceDetailSummaryItemDto> Select(IQueryable<RemittanceDetailSummary> source)
    {
        return source.Select(v => new RemittanceDetailSummaryItemDto
        {
            DistributorCode = v.Distributor.DistributorCode,
            
            DistributorId = v.DistributorId,
            CreatedOnUtc = v.CreatedOnUtc,
            ModifiedOn = v.ModifiedOn,
            PaymentDate = v.PaymentDate,
            PaymentReference = v.PaymentReference,
            InvoiceSummaryCount = v.RemittanceDetailCount,
            IsComitted = v.IsComitted,
            TotalAmountPaidExclGst = v.TotalAmountPaidExclGst,
            TotalAmountPaidGst = v.TotalAmountPaidGst,
            TotalAmountPaidIclGst = v.TotalAmountPaidIclGst,
            CreatedBy = v.CreatedBy,
            RemittanceSummaryId = v.RemittanceSummaryId,
            Status = v.Status,
            ModifiedBy = v.ModifiedBy,
            TaldazaFileId = v.TaldazaFileId,
            RemittanceFileId = v.RemittanceFileId,
            Note = v.Note
        });
    }
}
