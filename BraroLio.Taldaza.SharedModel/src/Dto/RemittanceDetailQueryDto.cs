/*
 * Carries optional filters for searching remittance details on top of the base QueryRequest
 * fields.
 */
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

using FluentValidation;
using BraroLio.Portal.Model;


public class RemittanceDetailQueryDto : QueryRequest
{
    public DateOnly? PaymentDate { get; set; }

    public DateOnly? PaymentDateFrom { get; set; }

    public DateOnly? PaymentDateUntil { get; set; }

    public string? DistributorCode { get; set; }

    public bool? IsCommitted { get; set; }

    public eRemittanceStatus? RemittanceStatus { get; set; }

    public List<int>? InvoiceIds { get; set; }

    public List<int>? RemittanceDetailIds { get; set; }

    public string? PaymentReference { get; set; }
    
    public string? Distributor { get; set; }
    
    public string? Nmi { get; set; }
}

public class RemittanceDetailQueryRequestValidator : QueryRequestValidator<RemittanceDetailQueryDto>
{
    /// <summary>
    /// Adds no rules of its own, so this validator checks exactly what QueryRequestValidator sets
    /// up.
    /// </summary>
    public RemittanceDetailQueryRequestValidator()
    {
    }
}
