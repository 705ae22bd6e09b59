/*
 * Rejects a bulk create request unless the distributor and summary ids are positive and there is
 * at least one allocation; a payment reference may be at most 100 characters.
 */
using FluentValidation;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailBulkCreateDtoValidator: AbstractValidator<RemittanceDetailBulkCreateDto>
{
    public RemittanceDetailBulkCreateDtoValidator()
    {
        RuleFor(x => x.DistributorId).NotNull().GreaterThan(0);

        RuleFor(x => x.Allocations.Count).GreaterThan(0);

        RuleFor(x => x.PaymentReference).MaximumLength(100);
        

        RuleFor(x => x.RemittanceSummaryId).GreaterThan(0);
    }
}
