/*
 * DTOs for purchase swaps (data, create, query, update and list item) and their FluentValidation
 * validators. The create and query validators require nonzero ids. The update DTO has no members
 * and its validator defines no rules.
 */
using FluentValidation;
using BraroLio.Common;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    #region Purchase Swap Data
    public class PurchaseSwapDataDto
    {
        public int PurchaseSwapId { get; set; }
        public int PurchaseContractId { get; set; }
        public int SwapContractId { get; set; }
    }
    #endregion


    #region Purchase Swap Update
    public class PurchaseSwapUpdateDto
    {
        public PurchaseSwapUpdateDto() { }
    }
    #endregion

    #region Purchase Swap Create

    public class PurchaseSwapCreateDto
    {
        public int PurchaseContractPeriodId { get; set; }

        public int SwapContractId { get; set; }
    }
    #endregion

    #region Purchase Swap Query
    /// <summary>
    /// Adds the contract period to filter on to the fields inherited from QueryRequest.
    /// </summary>
    public class PurchaseSwapQueryDto : QueryRequest
    {
        public int PurchaseContractPeriodId { get; set; }
    }
    #endregion

    #region Purchase Swap Item
    public class PurchaseSwapItemDto
    {
        public int PurchaseSwapId { get; set; }

        /// <summary>
        /// ContractName is a non-nullable string with no initializer, so it is null until set.
        /// </summary>
        public string ContractName { get; set; }
    }

    #endregion

    #region Validators
    public class PurchaseSwapQueryDtoValidator : AbstractValidator<PurchaseSwapQueryDto>
    {
        public PurchaseSwapQueryDtoValidator()
        {
            // On an int, NotEmpty rejects only 0, so negative ids pass.
            RuleFor(x => x.PurchaseContractPeriodId)
                .NotEmpty();
        }
    }

    public class PurchaseSwapCreateDtoValidator : AbstractValidator<PurchaseSwapCreateDto>
    {
        public PurchaseSwapCreateDtoValidator()
        {
            // Both ids must be nonzero. Neither rule checks that the referenced period or contract
            // exists.
            RuleFor(x => x.PurchaseContractPeriodId).NotEmpty();
            RuleFor(x => x.SwapContractId).NotEmpty();
        }
    }

    public class PurchaseSwapUpdateDtoValidator : AbstractValidator<PurchaseSwapUpdateDto>
    {
        /// <summary>
        /// No rules are defined, so any update DTO passes.
        /// </summary>
        public PurchaseSwapUpdateDtoValidator()
        {
        }
    }
    #endregion
}
