/*
 * Validator for purchase group updates whose constructor adds no rules.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseGroupUpdateDtoValidator : AbstractValidator<PurchaseGroupUpdateDto>
{
    public PurchaseGroupUpdateDtoValidator()
    {
    }
}
