/*
 * Adds remittance summary fields to the QueryRequest base. The distributor code, summary id,
 * payment date and payment reference are nullable, so a request may leave them unset.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailSummaryQueryDto : QueryRequest
{
    public string? DistributorCode { get; set; }
    public int? RemittanceSummaryId { get; set; }
    public DateOnly? PaymentDate { get; set; }
    public string? PaymentReference { get; set; }
    
    public int RemittanceDetailCount { get; set; }
    public int CommittedRemittanceDetailCount { get; set; }
    
    public DateTime CreatedOnUtc { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? CreatedBy { get; set; }
}
