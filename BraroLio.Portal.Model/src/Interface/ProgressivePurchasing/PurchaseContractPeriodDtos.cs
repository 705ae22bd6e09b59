/*
 * Holds a query validator for contract periods and a period item DTO. Neither has members: the
 * validator defines no rules, so every query passes.
 */
using FluentValidation;
using BraroLio.Common;


namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractPeriodQueryDtoValidator : AbstractValidator<PurchaseContractPeriodQueryDto>
    {
        public PurchaseContractPeriodQueryDtoValidator()
        {
        }
    }


    public class PurchaseContractPeriodItemDto
    {
        public PurchaseContractPeriodItemDto() { }
    }
}
