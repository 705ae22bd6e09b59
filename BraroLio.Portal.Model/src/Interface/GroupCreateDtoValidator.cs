using FluentValidation;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Validation object for adding a new Group
/// </summary>
public class GroupCreateDtoValidator : AbstractValidator<GroupUpdateDto>
{
	/// <summary>
	/// Create Group Validation
	/// </summary>
	public GroupCreateDtoValidator()
	{
		// Unlike the update validator, this rule has no When condition, so a missing or empty name
		// fails creation.
		RuleFor(x => x.GroupName)
			.NotEmpty()
				.WithMessage("Group name is mandatory")
			.MaximumLength(50)
				.WithMessage("Group name is invalid");
		// Description stays optional on creation and is limited to 150 characters.
		RuleFor(s => s.Description)
			.MaximumLength(150)
			.When(s => s.Description is not null);

	}
}
