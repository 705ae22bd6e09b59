/*
 * Holds the request for updating a contract nomination. Unlike the create request, it keeps the
 * status as a plain int and makes Source and NominationVolume non-nullable. Its validator declares
 * no rules, so every instance passes.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class ContractNominationUpdateDto
    {
        public int PurchaseContractPeriodId { get; set; }
        public DateTime NominationDate { get; set; }
        /// <summary>
        /// A plain int, so the type alone does not limit the value to the nomination status enum's
        /// members.
        /// </summary>
        public int NominationStatusId { get; set; }
        public string Source { get; set; }
        public bool ForcedNomination { get; set; }
        public decimal NominationVolume { get; set; }
        public decimal NominationPrice { get; set; }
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
    }

    public class ContractNominationUpdateDtoValidator :
        AbstractValidator<ContractNominationUpdateDto>
    {
        /// <summary>
        /// No rules are registered, so validation always succeeds for this type.
        /// </summary>
        public ContractNominationUpdateDtoValidator()
        {
        }

    }
}
