/*
 * Validates a partial grant update in which any field may be omitted. Every rule carries a When
 * guard, so a null field skips its checks. Only supplied values are tested: the permission must be
 * a defined enum value and the expiry must fall within its bounds. The group name must be
 * non-empty and at most 50 characters, the resource name non-empty and at most 255, and both must
 * match the shared codename pattern.
 */
using BraroLio.Portal.Model.Enums;
using FluentValidation;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Model.Interface
{

	/// <summary>
	/// Validation object for updating a Grant
	/// </summary>
	public class GrantUpdateDtoValidator : AbstractValidator<GrantUpdateDto>
	{
		/// <summary>
		/// constructor
		/// </summary>
		public GrantUpdateDtoValidator()
		{

			RuleFor(x => x.Permission)
				 .IsInEnum()
				 .When(x => x.Permission.HasValue); // <- This handles the optionality
			RuleFor(x => x.ExpiresDateTimeUtc)
		.GreaterThanOrEqualTo(DateTime.UtcNow)
		.LessThanOrEqualTo(DateTime.MaxValue)
		.When(x => x.ExpiresDateTimeUtc.HasValue); // <- This handles the optionality

			RuleFor(x => x.GroupName)
				.NotEmpty()
				.MaximumLength(50)
				.Matches(Constants.Options.CodenameValidation)
				.When(x => x.GroupName is not null);
		
			RuleFor(x => x.ResourceName)
				.NotEmpty()
				.MinimumLength(1)
				.MaximumLength(255)
					.Matches(Constants.Options.CodenameValidation)
					.When(x => x.ResourceName is not null);
		}
	}
}
