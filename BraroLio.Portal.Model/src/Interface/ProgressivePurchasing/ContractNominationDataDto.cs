/*
 * Carries a contract nomination between layers: its core fields, display extras, child
 * nominations, history and offer items, plus a small request body naming a trader assignee.
 * NominationOfferItemDto works out its Status and AcceptedAt text from Accepted and AcceptedUtc
 * each time they are read instead of storing them. PartialAcceptanceUpdateDtoValidator checks that
 * an offer item carries a non-zero accepted volume and price.
 */
using FluentValidation;
using System.Text.Json.Serialization;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class AssignTraderRequestDto
    {
        public int AssigneeId { get; set; }
    }

    public class ContractNominationDataDto
    {
        public int ContractNominationId { get; set; }
        public int PurchaseContractPeriodId { get; set; }
        public DateTime NominationDateUtc { get; set; }
        public PurchaseContractProductTypeEnum PurchaseContractProductType { get; set; }
        public NominationStatusEnum NominationStatusId { get; set; }
        public NominationLockedStatusEnum? NominationLockedStatusId { get; set; }
        public string? Source { get; set; }
        public bool ForcedNomination { get; set; }
        public int? NominationVolume { get; set; }
        public decimal? VolumePercentage { get; set; }
        public decimal NominationPrice { get; set; }
        public int? VoluntaryVolume { get; set; }
        public decimal? VoluntaryPrice { get; set; }
        public int RevisedNominationVolume { get; set; }
        public decimal RevisedNominationPrice { get; set; }
        public int? PurchasedVolume { get; set; }
        public decimal? PurchasedPrice { get; set; }
        public DateTime ExpiryDateTimeUtc { get; set; }
        public string? Note { get; set; }
        public int? NoteUpdatedBy { get; set; }
        public DateTime? NoteUpdatedOn { get; set; }
        public string? RejectedReason { get; set; }
        public int? RelatedNominationId { get; set; }
        public string? RelationshipReason { get; set; }
        public int? CustomerLoginId { get; set; }
        public int? TraderLoginId { get; set; }


        //for extending properties
        public string? NominationNumber { get; set; }
        public string? GroupName { get; set; }
        public string? ProductName { get; set; }
        public string? PeriodCode { get; set; }
        public string? AgreementNumber { get; set; }
        public DateTime SubmittedTimeUtc { get; set; }
        public int SubmittedId { get; set; }
        public string? SubmittedBy { get; set; }
        public string? NominationStatusName { get; set; }
        /// <summary>
        /// The collections start empty rather than null, so callers can enumerate or add to them
        /// without a null check unless a caller assigns null, which only ChildNominations permits
        /// by its type.
        /// </summary>
        public List<ChildNominationDto>? ChildNominations { get; set; } = [];
        public List<HistoryDto> Histories { get; set; } = [];
        public int? AssigneeId { get; set; }
        public List<NominationOfferItemDto> NominationOfferItems { get; set; } = [];
    }

    public class ChildNominationDto
    {
        public string? NominationNumber { get; set; }
        public DateTime SubmittedTimeUtc { get; set; }
        public string? AgreementNumber { get; set; }
        public int? NominationVolume { get; set; }
        public decimal NominationPrice { get; set; }
        public string? Status { get; set; }
        public bool Forced { get; set; }
    }

    public class NominationOfferItemDto
    {
        public int AcceptedVolume { get; set; }
        public decimal AcceptedPrice { get; set; }
        public int OfferId { get; set; }
        public int? OfferVolume { get; set; }
        public decimal? OfferPrice { get; set; }
        public DateTime CreatedUtc { get; set; }
        public string CreatedName { get; set; } = string.Empty;
        public bool? Accepted { get; set; }
        /// <summary>
        /// Has no setter: a null Accepted gives an empty string, true gives Accepted and false
        /// gives Rejected. System.Text.Json writes it out but skips it when reading.
        /// </summary>
        public string Status
        {
            get
            {
                if (!Accepted.HasValue) { return string.Empty; }
                return Accepted.Value ? "Accepted" : "Rejected";
            }
        }
        public DateTime? AcceptedUtc { get; set; }
        
        /// <summary>
        /// Empty when AcceptedUtc is null; otherwise the value goes through ToAESTFromUtc with a
        /// day-first pattern whose hh and tt parts give a 12-hour clock with an AM or PM marker, so
        /// an hour of 14 prints as 02 PM.
        /// </summary>
        public string? AcceptedAt
        {
            get
            {
                if (!AcceptedUtc.HasValue) { return string.Empty; }
                return AcceptedUtc.Value.ToAESTFromUtc("dd/MM/yyyy hh:mm tt");
            }
        }

        public int? AssigneeId { get; set; }
        public string AcceptedName { get; set; } = string.Empty;
        public UserItemDto? Assignee { get; set; }
        public DateTime? ExtendResponseDateTime { get; set; }
    }

    public class PartialAcceptanceUpdateDtoValidator : AbstractValidator<NominationOfferItemDto>
    {
        public PartialAcceptanceUpdateDtoValidator()
        {
            // Both checks fail only on 0, the int default, and negative numbers pass. WithMessage
            // sets only the message of the Must rule just before it, so a NotEmpty failure keeps
            // FluentValidation's default text.
            RuleFor(x => x.AcceptedVolume)
               .NotEmpty()
               .Must(v => v != 0)
               .WithMessage("Invalid Volume");

            // The price follows the same rule: 0 or 0.00 fails, and any other value passes,
            // negatives included.
            RuleFor(x => x.AcceptedPrice)
              .NotEmpty()
               .Must(p => p != 0)
              .WithMessage("Invalid Price");
        }
    }
}
