/*
 * Update validator for purchase-group users; with no rules added in its constructor, any update
 * DTO passes.
 */
using FluentValidation;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PurchaseGroupUserUpdateDtoValidator : AbstractValidator<PurchaseGroupUserUpdateDto>
    {
        public PurchaseGroupUserUpdateDtoValidator()
        {
        }
    }
}
