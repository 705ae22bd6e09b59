/*
 * Fills the query-validator slot of the purchase-group user service; the constructor registers no
 * rules, so every query passes validation.
 */
using FluentValidation;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PurchaseGroupUserQueryRequestValidator : AbstractValidator<PurchaseGroupUserQueryDto>
    {
        public PurchaseGroupUserQueryRequestValidator()
        {
        }
    }
}
