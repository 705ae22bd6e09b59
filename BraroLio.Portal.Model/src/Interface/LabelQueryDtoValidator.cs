/*
 * Validator for label queries that defines no rules of its own.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
	public class LabelQueryDtoValidator : AbstractValidator<LabelQueryDto>
	{
		public LabelQueryDtoValidator()
		{
		}
	}
}
