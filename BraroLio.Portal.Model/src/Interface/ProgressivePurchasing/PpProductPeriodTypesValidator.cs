/*
 * Declares validators with no rules for the product period create, update and query shapes, so
 * every instance validates successfully.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductPeriodCreateDtoValidator : AbstractValidator<PpProductPeriodCreateDto> { }
    public class PpProductPeriodUpdateDtoValidator : AbstractValidator<PpProductPeriodUpdateDto> { }
    public class PpProductPeriodQueryDtoValidator : AbstractValidator<PpProductPeriodQueryDto> { }
}
