using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Update (PATCH) data model
/// </summary>
public class GroupUpdateDto
{
	/// <summary>
	/// Update GroupName
	/// </summary>
	public string? GroupName { get; set; }

	/// <summary>
	/// Update Description
	/// </summary>
	public string? Description { get; set; }

	/// <summary>
	/// Update GroupType
	/// </summary>
	public GroupTypeEnum? GroupType { get; set; }

	/// <summary>
	/// Helper method to apply the patch object to an Entity Instance
	/// </summary>
	/// <param name="entity">Target Entity</param>
	public void ApplyTo(Group entity)
	{
		// Each property is applied only when not null, so a patch cannot clear a field; an empty
		// Description is still written.
		if (GroupName is not null)
		{
			entity.GroupName = GroupName;
		}

		if (Description is not null)
		{
			entity.Description = Description;
		}

		// GroupType can only be changed to a value, never reset to null.
		if(GroupType is not null)
		{
			entity.GroupTypeId = GroupType;
		}

	}
}
