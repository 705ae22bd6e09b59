/*
 * Validators and DTOs for swap period factors, which hold peak, shoulder and off-peak factors and
 * an optional effective date. The create validator and the single-item validator share one rule:
 * at least one of the three factors must be nonzero. The single-item validator also requires
 * nonzero ids. The list validator requires a non-empty list and runs the single-item validator on
 * each element.
 */
using System;
using System.Collections.Generic;
using FluentValidation;
using BraroLio.Common;
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class CreatePurchaseSwapPeriodFactorValidator : AbstractValidator<CreatePurchaseSwapPeriodFactorDto>
    {
        public CreatePurchaseSwapPeriodFactorValidator()
        {
            // These rules run only when all three factors are zero, and then each one fails,
            // giving three "required" messages. If any factor is nonzero the whole block is
            // skipped. For example, Peak 0.5 with Shoulder and OffPeak at 0 passes, and negative
            // factors pass too. EffectiveDate is never checked.
            When(n => n.PeakFactor == 0 && n.ShoulderFactor == 0 && n.OffPeakFactor == 0, () =>
            {
                RuleFor(x => x.PeakFactor).NotEmpty().WithMessage("PeakFactor is required.");

                RuleFor(x => x.ShoulderFactor).NotEmpty().WithMessage("ShoulderFactor is required.");

                RuleFor(x => x.OffPeakFactor).NotEmpty().WithMessage("OffPeakFactor is required.");
            });
        }
    }

    public class PurchaseSwapPeriodFactorDtoValidator : AbstractValidator<PurchaseSwapPeriodFactorDto>
    {
        public PurchaseSwapPeriodFactorDtoValidator()
        {
            // On these ints, NotEmpty rejects only 0. The factor rule below works as in the create
            // validator.
            RuleFor(x => x.PurchaseSwapPeriodFactorId).NotEmpty().WithMessage("PurchaseSwapPeriodFactorId is required.");

            RuleFor(x => x.PurchaseSwapId).NotEmpty().WithMessage("PurchaseSwapId is required.");

            // Same all-zero condition as the create validator: one nonzero factor is enough to
            // pass.
            When(n => n.PeakFactor == 0 && n.ShoulderFactor == 0 && n.OffPeakFactor == 0, () =>
            {
                RuleFor(x => x.PeakFactor).NotEmpty().WithMessage("PeakFactor is required.");

                RuleFor(x => x.ShoulderFactor).NotEmpty().WithMessage("ShoulderFactor is required.");

                RuleFor(x => x.OffPeakFactor).NotEmpty().WithMessage("OffPeakFactor is required.");

            });
        }
    }

    public class UpdatePurchaseSwapPeriodFactorValidator : AbstractValidator<List<PurchaseSwapPeriodFactorDto>>
    {
        public UpdatePurchaseSwapPeriodFactorValidator()
        {
            // An empty list fails here. A null root is not handled by these rules, because
            // FluentValidation throws on a null instance before any rule runs.
            RuleFor(x => x)
                .NotEmpty().WithMessage("At least one record must exist on the list.");

            // Each element is checked by the single-item validator, so one bad item fails the
            // whole list while the other items are still reported.
            RuleForEach(x => x)
                .SetValidator(new PurchaseSwapPeriodFactorDtoValidator());
        }
    }

    #region Dtos

    public class PurchaseSwapPeriodFactorDto
    {
        public int PurchaseSwapPeriodFactorId { get; set; }

        public int PurchaseSwapId { get; set; }

        public decimal PeakFactor { get; set; }

        public decimal ShoulderFactor { get; set; }

        public decimal OffPeakFactor { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
    #endregion

    #region Dtos

    public class CreatePurchaseSwapPeriodFactorDto
    {
        public decimal PeakFactor { get; set; }

        public decimal ShoulderFactor { get; set; }

        public decimal OffPeakFactor { get; set; }

        public DateTime? EffectiveDate { get; set; }
    }
    #endregion
}
