/*
 * Carries filters for querying contract nominations on top of the shared QueryRequest. Every
 * filter is nullable, and the validator declares no rules, so any combination passes validation.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class ContractNominationQueryDto : QueryRequest
    {
        public int? CustomerId { get; set; }

        public int? PurchaseGroupId { get; set; }

        public int? ProductId { get; set; }

        public int? NominationStatusId { get; set; }

        public string? NominationNumber { get; set; }
    }

    public class ContractNominationQueryDtoValidator : AbstractValidator<ContractNominationQueryDto>
    {
        public ContractNominationQueryDtoValidator()
        {
        }
    }
}
