using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

/// <summary>
/// Request to create a remittance for a single invoice. Despite its plural name, InvoiceIds holds
/// one ID.
/// </summary>
public class RemittanceDetailCreateDto
{
    /// <summary>
    /// Invoice Id
    /// </summary>
    public int InvoiceIds { get; set; }

    /// <summary>
    /// Payment reference
    /// </summary>
    public string? PaymentReference { get; set; }

    /// <summary>
    /// Payment date
    /// </summary>
    public DateOnly? PaymentDate { get; set; }

    /// <summary>
    /// New remittances start as Draft unless the caller sets another status.
    /// </summary>
    public eRemittanceStatus Status { get; set; } = eRemittanceStatus.Draft;
}
