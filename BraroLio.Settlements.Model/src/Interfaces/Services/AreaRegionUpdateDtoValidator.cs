/*
 * Validates an area-region partial update: a null property skips its rule, while a supplied one
 * must be non-blank and at most 255 characters, so an empty string fails.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;



namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaRegionUpdateDtoValidator : AbstractValidator<AreaRegionUpdateDto>
    {

        public AreaRegionUpdateDtoValidator()
        {


            RuleFor(x => x.Area).NotEmpty().MaximumLength(255).When(x => x.Area != null);

            RuleFor(x => x.Region).NotEmpty().MaximumLength(255).When(x => x.Region != null);

        }
    }
}
