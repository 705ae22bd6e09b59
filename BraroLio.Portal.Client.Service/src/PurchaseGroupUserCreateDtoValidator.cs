/*
 * Validator for the empty create DTO; its constructor adds no rules, so any instance passes.
 */
using FluentValidation;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PurchaseGroupUserCreateDtoValidator : AbstractValidator<PurchaseGroupUserCreateDto>
    {
        public PurchaseGroupUserCreateDtoValidator()
        {
        }
    }
}
