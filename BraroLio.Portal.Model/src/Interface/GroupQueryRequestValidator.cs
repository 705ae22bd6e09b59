/*
 * Validates group query requests using only the rules inherited from its generic base validator.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class GroupQueryRequestValidator : QueryRequestValidator<GroupQueryDto>
{
	public GroupQueryRequestValidator()
	{
		
	}
}
