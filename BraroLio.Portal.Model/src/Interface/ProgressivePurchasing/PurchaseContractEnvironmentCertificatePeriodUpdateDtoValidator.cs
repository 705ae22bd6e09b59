/*
 * Validation rules for updating a certificate period: annual consumption must be present and
 * positive, and mandatory percentage must be present.
 */
using FluentValidation;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractEnvironmentCertificatePeriodUpdateDtoValidator : AbstractValidator<PurchaseContractEnvironmentCertificatePeriodUpdateDto>
{
    public PurchaseContractEnvironmentCertificatePeriodUpdateDtoValidator()
    {
        // NotEmpty also rejects the type's default value. A zero consumption therefore fails both
        // rules and reports both messages, while a negative value fails only GreaterThan.
        RuleFor(x => x.AnnualConsumption)
            .NotEmpty()
            .WithMessage("Annual Consumption cannot be empty")
            .GreaterThan(0)
            .WithMessage("Annual consumption should be greater than 0");

        // Because NotEmpty rejects the default value, a percentage of exactly zero is treated as
        // empty and rejected.
        RuleFor(x => x.MandatoryPercentage)
            .NotEmpty()
            .WithMessage("Mandatory Percentage cannot be empty");
    }

}
