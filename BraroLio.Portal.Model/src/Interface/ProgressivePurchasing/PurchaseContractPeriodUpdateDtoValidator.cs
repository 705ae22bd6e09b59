/*
 * Checks the partial update DTO. The peak, shoulder and off-peak factors must be zero or more, and
 * Volume must be positive. Null values pass, so unset fields are allowed.
 */
using FluentValidation;
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractPeriodUpdateDtoValidator : AbstractValidator<PurchaseContractPeriodUpdateDto>
    {
        public PurchaseContractPeriodUpdateDtoValidator()
        {
            // A null Volume passes. A value of 0 or less fails the GreaterThan check.
            RuleFor(x => x.Volume)
                .NotEmpty().When(x => x.Volume.HasValue)
                .GreaterThan(0)
                .WithMessage("Volume Cannot be 0");

            RuleFor(n => n.PeakFactor)
                .GreaterThanOrEqualTo(0);
            RuleFor(n => n.ShoulderFactor)
                .GreaterThanOrEqualTo(0);
            RuleFor(n => n.OffPeakFactor)
                .GreaterThanOrEqualTo(0);
        }
    }
}
