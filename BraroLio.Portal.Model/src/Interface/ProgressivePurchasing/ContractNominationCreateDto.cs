/*
 * Holds the request for creating a contract nomination and the FluentValidation rules for it,
 * along with a small status-change request and a warning record. The validator always requires a
 * nomination price. For environment certificate products it also requires a nomination volume or a
 * volume percentage. When voluntary purchase is required, it also needs a voluntary volume and a
 * voluntary price.
 */
using FluentValidation;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class ContractNominationCreateDto
    {
        public int PurchaseContractPeriodId { get; set; }
        public DateTime NominationDate { get; set; }
        public NominationStatusEnum NominationStatusId { get; set; }
        public string? Source { get; set; }
        public bool ForcedNomination { get; set; }
        public decimal? NominationVolume { get; set; }
        public decimal NominationPrice { get; set; }
        public decimal? VoluntaryVolume { get; set; }
        public decimal? VoluntaryPrice { get; set; }

        public PurchaseContractProductTypeEnum ProductType { get; set; }
        public bool IsVoluntaryPurchaseRequired { get; set; }

        public int? VolumePercentage { get; set; }        

        public decimal RevisedNominationVolume { get; set; }
        public decimal RevisedNominationPrice { get; set; }
        public decimal? PurchasedVolume { get; set; }
        public decimal? PurchasedPrice { get; set; }
        public DateTime ExpiryDateTime { get; set; }

        public string? Note { get; set; }
        public DateTime? NoteUpdatedOn { get; set; }
        public string? RejectedReason { get; set; }

        public int? RelatedNominationId { get; set; }
        public string? RelationshipReason { get; set; }

        public int? CustomerLoginId { get; set; }
        public int? TraderLoginId { get; set; }

        public int? AssigneeId { get; set; }

        public string?  RelatedNominationNumber { get; set; }
    }


    public class ContractNominationCreateDtoValidator :
        AbstractValidator<ContractNominationCreateDto>
    {
        public ContractNominationCreateDtoValidator()
        {
            // NotEmpty on a non-nullable decimal fails on the type's default, so a price of 0 is
            // rejected with this message.
            RuleFor(x => x.NominationPrice)
                .NotEmpty()
                .WithMessage("Nomination price is required");

            // The nested rules apply only to environment certificate products. Every other product
            // type is checked only against the price rule above.
            When(x => x.ProductType == PurchaseContractProductTypeEnum.EnvironmentCertificate, () =>
            {
                // This rule and the next form an either-or pair, since each fires only when the
                // other field is null. If both are null, both rules fail and the same message
                // comes back once per property. If either has a value, both pass.
                RuleFor(x => x.NominationVolume)
                    .NotNull()
                    .When(x => x.VolumePercentage == null)
                    .WithMessage("Either nomination volume or volume percentage must have a value");

                RuleFor(x => x.VolumePercentage)
                    .NotNull()
                    .When(x => x.NominationVolume == null)
                    .WithMessage("Either nomination volume or volume percentage must have a value");

                // The voluntary rules apply only when the product is an environment certificate
                // and the voluntary flag is set. Without the flag, null voluntary values are
                // accepted.
                When(x => x.IsVoluntaryPurchaseRequired, () =>
                {
                    RuleFor(x => x.VoluntaryVolume)
                       .NotNull()
                       .WithMessage("Voluntary volume is required");

                    RuleFor(x => x.VoluntaryPrice)
                        .NotNull()
                        .WithMessage("Voluntary price is required");

                });

                return;
            });

        }
    }    

    public class UpdateNominationStatusDto
    {
        public string NominationNumber { get; set; }
        public NominationStatusEnum NewStatus { get; set; }
    }  
    
    /// <summary>
    /// As a positional record, two warnings are equal when both Order and Message match.
    /// </summary>
    public record WarningMessage(int Order, string Message);
}
