using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

/// <summary>
/// Request to create several remittances under one remittance summary, all for one distributor and
/// sharing a payment reference and date.
/// </summary>
public class RemittanceDetailBulkCreateDto
{
    /// <summary>
    /// Remittance Summary Id
    /// </summary>
    public int RemittanceSummaryId { get; set; }
    
    /// <summary>
    /// Distributor Id
    /// </summary>
    public int DistributorId { get; set; }

    /// <summary>
    /// List of Remittance Allocations
    /// </summary>
    public List<RemittanceInvoiceAllocationDto> Allocations { get; set; } = [];

    /// <summary>
    /// Payment reference
    /// </summary>
    public string? PaymentReference { get; set; }

    /// <summary>
    /// Payment date
    /// </summary>
    public DateOnly? PaymentDate { get; set; }

    /// <summary>
    /// Remittance status
    /// </summary>
    public eRemittanceStatus Status { get; set; } = eRemittanceStatus.Draft;
}
