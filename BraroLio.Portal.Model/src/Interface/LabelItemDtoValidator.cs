/*
 * Validates a label's name: it must have 1–25 characters and match the LabelNameValidation
 * pattern. Also exposes a per-property check that returns the error messages.
 */
using FluentValidation;
using System;
using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface
{
	public class LabelItemDtoValidator : AbstractValidator<LabelItemDto>
	{
		public LabelItemDtoValidator()
		{
			RuleFor(x => x.LabelName).NotEmpty()
			   .MaximumLength(25)
			   .Matches(Constants.Options.LabelNameValidation)
				.WithMessage("Please Remove Brackets, Parentheses, Punctuation, and Any Extra Spaces at the Start or End.");
		}
		/// <summary>
		/// Checks only the named property. The model must be a LabelItemDto or the cast throws. A
		/// valid value yields an empty array.
		/// </summary>
		public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
		{
			var result = await ValidateAsync(ValidationContext<LabelItemDto>.CreateWithOptions((LabelItemDto)model, x => x.IncludeProperties(propertyName)));

			if (result.IsValid)
				return Array.Empty<string>();

			return result.Errors.Select(e => e.ErrorMessage);
		};

	}
}
