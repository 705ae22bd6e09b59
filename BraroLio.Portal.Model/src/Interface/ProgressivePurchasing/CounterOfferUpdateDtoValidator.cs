/*
 * Checks a counter offer on a NominationOfferItemDto, requiring both volume and price to be
 * present and non-zero.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    using Entities.ProgressivePurchasing;

    public class CounterOfferUpdateDtoValidator : AbstractValidator<NominationOfferItemDto>
    {
        public CounterOfferUpdateDtoValidator()
        {
            // WithMessage applies only to the last validator in the chain, the Must check. A
            // NotEmpty failure keeps FluentValidation's default message.
            RuleFor(x => x.OfferVolume)
                .NotEmpty()
                .Must(v => v != 0)
                .WithMessage("Invalid Volume");

            RuleFor(x => x.OfferPrice)
                .NotEmpty()
                .Must(p => p != 0)
                .WithMessage("Invalid Price");
        }
    }
}
