/*
 * Validates an area partial update: null properties skip their rules, and supplied ones must be
 * non-blank and at most 255 characters, so an empty string is rejected.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;



namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class AreaUpdateDtoValidator : AbstractValidator<AreaUpdateDto>
    {

        public AreaUpdateDtoValidator()
        {


            RuleFor(x => x.AreaCode).NotEmpty().MaximumLength(255).When(x => x.AreaCode != null);

            RuleFor(x => x.Geo).NotEmpty().MaximumLength(255).When(x => x.Geo != null);

        }
    }
}
