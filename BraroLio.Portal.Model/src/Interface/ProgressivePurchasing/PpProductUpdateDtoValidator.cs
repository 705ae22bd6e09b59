/*
 * Validates only the unit of a product update, leaving every other field unchecked.
 */
using System;
using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    /// <summary>
    /// Validation C# class for PpProductDTO data transfer object.
    /// </summary>
    public class PpProductUpdateDtoValidator : AbstractValidator<PpProductUpdateDto> 
    {
        public PpProductUpdateDtoValidator()
        {
            // When covers both NotEmpty and Must, so a null Unit skips the rule; WithMessage
            // attaches only to Must, so an empty Unit gets the default message.
            RuleFor(x => x.Unit)
                .NotEmpty()
                .Must( n => ProgressivePurchasingConstants.AvailableUnit.Contains(n))
                .When( p => p.Unit != null)
                .WithMessage("Unit must be either $/MWh or $/Certificate");
                
            
        }
    }
}
