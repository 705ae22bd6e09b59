/*
 * Declares no rules and targets PpDashboardUpdateDto, so every instance passes.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpDashboardCreateDtoValidator : AbstractValidator<PpDashboardUpdateDto>
    {
        public PpDashboardCreateDtoValidator() 
        {
        }
    }
}
