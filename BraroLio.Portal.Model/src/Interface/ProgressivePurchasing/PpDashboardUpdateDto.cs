/*
 * Declares an update request type with no members and a validator with no rules, so validation
 * always passes.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpDashboardUpdateDto
    {
    }

    public class PpDashboardUpdateDtoValidator : AbstractValidator<PpDashboardUpdateDto>
    {
        public PpDashboardUpdateDtoValidator() 
        { 
        }
    } 
}
