/*
 * Builds FluentValidation rules for product input, applied to a PpProductUpdateDto: unit and date
 * period must be present and match the allowed constants, a scheme requires a region and the
 * certificate unit, and the status must be set and defined.
 */
using System;
using System.Linq;
using FluentValidation;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;


namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// Validation C# class for PpProductDTO data transfer object.
    /// </summary>
    public class PpProductCreateDtoValidator : AbstractValidator<PpProductUpdateDto>
    {
        public PpProductCreateDtoValidator()
        {

            RuleFor(x => x.Unit)
                .NotEmpty().WithMessage("Unit is mandatory")
                .Must(n => ProgressivePurchasingConstants.AvailableUnit.Contains(n)).WithMessage("Unit must be either $/MWh or $/Certificate");

            RuleFor(x => x.DatePeriod)
                .NotEmpty().WithMessage("Date Period is mandatory")
                .Must(n => ProgressivePurchasingConstants.AvailableDatePeriod.Keys.Any(m => m.GetDescription() == n))
                     .WithMessage("Date Period must be either FY, CY, Q, M");

            // A null, empty or whitespace Scheme skips both nested rules.
            When(n => !string.IsNullOrWhiteSpace(n.Scheme), () =>
            {
                RuleFor(n => n.Region).NotEmpty().WithMessage("Region is mandatory");
                RuleFor(n => n.Unit).Equal("$/Certificate").WithMessage("Unit must be $/Certificate");
            });

            RuleFor(x => x.DatePeriod).NotEmpty().WithMessage("Date period is mandatory");
            // NotEmpty rejects the enum's default value, so a status whose number is zero fails
            // even if it is defined; IsDefined rejects numbers cast outside the enum.
            RuleFor(n => n.ProductStatusEnum).NotEmpty().WithMessage("Product status is mandatory").Must(n => Enum.IsDefined(typeof(PPStatusEnum), n)).WithMessage("Product status is invalid");
        }
    }
}
