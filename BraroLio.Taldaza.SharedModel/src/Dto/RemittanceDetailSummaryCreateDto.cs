/*
 * Describes a request to create a remittance summary together with its per-invoice allocations. A
 * FluentValidation validator checks the request's header fields and that at least one allocation
 * is present.
 */
using FluentValidation;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailSummaryCreateDto
{
    public DateOnly PaymentDate { get; set; }
    public int DistributorId { get; set; }
    public decimal TotalAmountPaidIclGst { get; set; }
    
    public bool IsCommitted { get; set; }
    public bool IsDisputeExcluded { get; set; }
    public bool IsCreditExcluded { get; set; }

    public List<RemittanceInvoiceAllocationDto> InvoiceAllocations { get; set; } = new List<RemittanceInvoiceAllocationDto>();
    public string PaymentReference { get; set; } = string.Empty;
    
    public DateTime CreatedOnUtc { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? CreatedBy { get; set; }

}

public class RemittanceInvoiceAllocationDto
{
    /*
     * aggregated invoice id
     */
    public int InvoiceSummaryId { get; set; }
    
    /*
     * invoiceline item id
     */
    public int? InvoiceLineItemId { get; set; }
    
    public decimal AmountPaidExclGst { get; set; }
    public decimal AmountPaidGst { get; set; }
    public decimal AmountPaidInclGst { get; set; }

}

public class RemittanceDetailSummaryCreateDtoValidator: AbstractValidator<RemittanceDetailSummaryCreateDto>
{
    /// <summary>
    /// Each rule is checked on its own and all failures are collected. WithMessage attaches only to
    /// the check just before it, so an empty PaymentDate gets the library's default message, while
    /// a date not later than the GreaterThan bound gets the custom one. TotalAmountPaidIclGst may
    /// be negative, since only zero fails. PaymentReference fails when it is null, empty or
    /// whitespace. Allocation amounts are never compared with the total.
    /// </summary>
    public RemittanceDetailSummaryCreateDtoValidator()
    {
        RuleFor(x => x.PaymentDate).NotEmpty().GreaterThan(new DateOnly(2000,1,1))
            .WithMessage("Invalid payment date");
        RuleFor(x => x.DistributorId).GreaterThan(0).WithMessage("Invalid Distributor Id");
        RuleFor(x => x.TotalAmountPaidIclGst).NotEqual(0).WithMessage("Invalid Remittance amount 'Zero'");
        RuleFor(x => x.InvoiceAllocations).NotEmpty().WithMessage("No Invoice allocations found");
        RuleFor(x => x.PaymentReference).NotEmpty().WithMessage("Invalid Payment Reference");
        
    }
}
