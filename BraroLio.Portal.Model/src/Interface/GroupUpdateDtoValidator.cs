using FluentValidation;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Validation object for updating a Group
/// </summary>
public class GroupUpdateDtoValidator : AbstractValidator<GroupUpdateDto>
{
	/// <summary>
	/// Update Group Validation
	/// </summary>
	public GroupUpdateDtoValidator()
	{
		// Rules run only when GroupName is sent, matching the partial update in
		// GroupUpdateDto.ApplyTo.
		RuleFor(x => x.GroupName)
			.NotEmpty()
			.MaximumLength(50)
			.When(x => x.GroupName is not null);
		// A null Description is skipped; only its length is limited, to 150 characters.
		RuleFor(s => s.Description)
			.MaximumLength(150)
			.When(s => s.Description is not null);

	}
}
