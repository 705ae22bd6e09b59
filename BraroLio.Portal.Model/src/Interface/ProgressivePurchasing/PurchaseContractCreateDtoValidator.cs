/*
 * Uses FluentValidation to check a request for creating a purchase contract. Every request must
 * have products, a group name, a listed region and date period, a start date no earlier than
 * today, an end date after the start, a response time after the submit time, and force nomination
 * days. More fields are required depending on the product type given to the constructor. Energy
 * contracts need retail margin and nomination limits. Environment certificate contracts need price
 * per certificate and mandatory percentage.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractCreateDtoValidator : AbstractValidator<PurchaseContractCreateDto>
{
    /// <summary>
    /// Filled once by the static constructor. List.Contains compares strings exactly and
    /// case-sensitively, so "nsw" or " NSW" fails the region check.
    /// </summary>
    private static readonly List<string> AvailableDatePeriod;
    private static readonly List<string> AvailableRegion;

    public PurchaseContractCreateDtoValidator(PurchaseContractProductTypeEnum productType)
    {
        RuleFor(x => x.Products)
            .NotEmpty()
            .WithMessage("Products is mandatory");

        RuleFor(x => x.PurchaseGroupName)
            .NotNull()
            .NotEmpty()
            .WithMessage("Group Name is mandatory");

        RuleFor(x => x.Region)
            .NotEmpty()
            .WithMessage("Region is mandatory")
            .Must(r => AvailableRegion.Contains(r))
            .WithMessage("Region is invalid");

        RuleFor(x => x.DatePeriod)
            .NotEmpty()
            .WithMessage("Date Period is mandatory")
            .Must(r => AvailableDatePeriod.Contains(r))
            .WithMessage("Date Period is invalid");

        // Today's date is read once, when the validator is built. An instance kept past midnight
        // still compares against the day it was created.
        RuleFor(x => x.ContractFromDate)
            .NotEmpty()
            .WithMessage("Contract From Date is mandatory")
            .GreaterThanOrEqualTo(DateOnly.FromDateTime(DateTime.Today))
            .WithMessage("Contract From Date is invalid");

        // The end date must be strictly later than the start date. A one-day contract with equal
        // From and To dates fails.
        RuleFor(x => x.ContractToDate)
            .NotEmpty()
            .WithMessage("Contract To Date is mandatory")
            .GreaterThan(x => x.ContractFromDate)
            .WithMessage("Contract To Date is invalid");

        RuleFor(x => x.SubmitTime)
            .NotNull()
            .WithMessage("Submit Time is mandatory");

        RuleFor(x => x.ResponseTime)
            .NotNull()
            .WithMessage("Response Time mandatory")
            .GreaterThan(x => x.SubmitTime)
            .WithMessage("Response Time is invalid");

        RuleFor(x => x.ForceNominationDays)
            .NotNull()
            .NotEmpty()
            .WithMessage("Force Nomination Days is mandatory");

        // The condition uses the constructor argument, not the DTO, so which rules apply is fixed
        // for the life of this instance.
        When(x => productType == PurchaseContractProductTypeEnum.Energy, () =>
        {
            RuleFor(x => x.RetailMargin)
                .NotNull()
                .NotEmpty()
                .WithMessage("Retail Margin is mandatory");

            RuleFor(x => x.MaxNominations)
                .NotNull()
                .NotEmpty()
                .WithMessage("Max Nomination Number is mandatory");

            RuleFor(x => x.MaxVolumePerNomination)
                .NotEmpty()
                .NotNull()
                .WithMessage("Max Volume Per Nomination is mandatory");
        });

        When(x => productType == PurchaseContractProductTypeEnum.EnvironmentCertificate, () =>
        {
            RuleFor(x => x.PricePerCertificate)
                .NotNull()
                .NotEmpty()
                .WithMessage("Price Per Certificate is mandatory");

            RuleFor(x => x.MandatoryPercentage)
                .NotNull()
                .NotEmpty()
                .WithMessage("Mandatory Percentage is mandatory");
        });
    }

    /// <summary>
    /// Registers no rules, so an instance built this way reports no errors for any DTO.
    /// </summary>
    public PurchaseContractCreateDtoValidator()
    {
    }

    /// <summary>
    /// Runs once, before the first instance is built or a static member is used.
    /// </summary>
    static PurchaseContractCreateDtoValidator()
    {
        AvailableDatePeriod = new List<string> { "FY", "CY", "Q", "M" };
        AvailableRegion = new List<string> { "NSW", "VIC", "QLD", "SA" };
    }
}
