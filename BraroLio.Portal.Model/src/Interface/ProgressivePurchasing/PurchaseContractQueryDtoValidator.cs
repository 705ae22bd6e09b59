/*
 * Validates purchase contract search filters. The constructor adds no rules, so every request
 * passes.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractQueryDtoValidator : AbstractValidator<PurchaseContractQueryDto>
{
    public PurchaseContractQueryDtoValidator()
    {
    }
}
