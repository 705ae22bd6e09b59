/*
 * Checks a purchase contract update in which most fields are optional: under the product-type
 * constructor, a rule fires only when its field is supplied, while Products must be non-empty.
 * Supplied codes must come from fixed lists and dates must run in order. The product type passed
 * in adds one extra rule set, either for energy or for environmental certificate contracts.
 */
using FluentValidation;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractUpdateDtoValidator : AbstractValidator<PurchaseContractUpdateDto>
{
    /// <summary>
    /// Codes are matched with List.Contains, so case must match exactly: "nsw" fails as a Region.
    /// </summary>
    private static readonly List<string> AvailableDatePeriod = ["FY", "CY", "Q", "M"];
    private static readonly List<string> AvailableRegion = ["NSW", "VIC", "QLD", "SA"];

    public PurchaseContractUpdateDtoValidator(PurchaseContractProductTypeEnum productType)
    {
        // An empty or whitespace-only string gets past Must but fails NotEmpty. NotEmpty keeps its
        // default message, because WithMessage only replaces the message of Must.
        RuleFor(x => x.Region).NotEmpty().Must(r => string.IsNullOrEmpty(r) || AvailableRegion.Contains(r)).When(x => x.Region is not null)
            .WithMessage("Invalid Region");

        RuleFor(x => x.DatePeriod).NotEmpty().Must(p => string.IsNullOrEmpty(p) || AvailableDatePeriod.Contains(p)).When(x => x.DatePeriod is not null)
            .WithMessage("Invalid Date Period");

        RuleFor(x => x.Products).NotEmpty().WithMessage("Invalid Product");

        RuleFor(x => x.Status).NotEmpty().When(x => x.Status.HasValue).WithMessage("Invalid Status");

        RuleFor(x => x.Active).NotEmpty().When(x => x.Active.HasValue).WithMessage("Invalid Active Flag");

        // Today is read once, when the constructor runs, so it stays fixed at the day this
        // validator instance was built.
        RuleFor(x => x.ContractFromDate).NotEmpty().GreaterThanOrEqualTo(DateOnly.FromDateTime(DateTime.Today))
            .When(x => x.ContractFromDate.HasValue).WithMessage("Invalid Contract Start Date");

        // The end date must be strictly later, so an end date equal to the start date fails.
        RuleFor(x => x.ContractToDate).NotEmpty().GreaterThan(x => x.ContractFromDate)
            .When(x => x.ContractToDate.HasValue && x.ContractFromDate.HasValue).WithMessage("Invalid Contract End Date");

        RuleFor(x => x.SubmitTime).NotEmpty().When(x => x.SubmitTime.HasValue).WithMessage("Invalid Submit Time");

        RuleFor(x => x.ResponseTime).NotEmpty().GreaterThan(x => x.SubmitTime)
            .When(x => x.ResponseTime.HasValue).WithMessage("Invalid Response Time");

        // NotEmpty on a supplied number rejects that type's default value, so 0 fails.
        RuleFor(x => x.ForceNominationDays).NotEmpty().When(x => x.ForceNominationDays.HasValue).WithMessage("Invalid Force Nomination Days");

        // The condition reads only the constructor argument, so in any one validator instance this
        // block either always runs or never runs.
        When(x => productType == PurchaseContractProductTypeEnum.Energy, () =>
        {
            RuleFor(x => x.RetailMargin).NotEmpty().When(x => x.RetailMargin.HasValue).WithMessage("Invalid Volume");

            RuleFor(x => x.MaxNominations).NotEmpty().When(x => x.MaxNominations.HasValue).WithMessage("Invalid Max Nomination");

            RuleFor(x => x.MaxVolumePerNomination).NotEmpty().When(x => x.MaxVolumePerNomination.HasValue)
                .WithMessage("Invalid Max Volume Per Nomination");

            RuleFor(x => x.VolumeIncrement).NotEmpty().When(x => x.VolumeIncrement.HasValue).WithMessage("Invalid Volume Increment");
        });

        When(x => productType == PurchaseContractProductTypeEnum.EnvironmentCertificate, () =>
        {
            RuleFor(x => x.PricePerCertificate).NotEmpty().When(x => x.PricePerCertificate.HasValue)
                .WithMessage("Price Per Certificate is mandatory");

            RuleFor(x => x.MandatoryPercentage).NotEmpty().When(x => x.MandatoryPercentage.HasValue)
                .WithMessage("Mandatory Percentage is mandatory");
        });
    }

    /// <summary>
    /// Adds no rules, so an instance built this way accepts any update.
    /// </summary>
    public PurchaseContractUpdateDtoValidator()
    {
    }

}
