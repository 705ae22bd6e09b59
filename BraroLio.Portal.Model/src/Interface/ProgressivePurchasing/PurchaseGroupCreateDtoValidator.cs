/*
 * Requires a non-empty purchase group name of at most 100 characters and a CustomerId, and
 * FluentValidation's NotEmpty on an int rejects 0, the default value.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseGroupCreateDtoValidator : AbstractValidator<PurchaseGroupCreateDto>
{
    public PurchaseGroupCreateDtoValidator()
    {
        RuleFor(dto => dto.PurchaseGroupName)
            .NotEmpty().WithMessage("Purchase Group name is mandatory")
            .MaximumLength(100).WithMessage("Purchase Group name cannot exceed 180 characters");

        RuleFor(dto => dto.CustomerId)
            .NotEmpty().WithMessage("Customer is mandatory");
    	
    }
}
