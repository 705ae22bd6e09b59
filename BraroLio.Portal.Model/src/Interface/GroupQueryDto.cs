/*
 * Filters for querying groups, extending QueryRequest; every filter is nullable, including a list
 * of group IDs.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class GroupQueryDto : QueryRequest
{
	public string? GroupName { get; set; }
	public string? OrgCode { get; set; }
	public int[]? GroupIdList { get; set; }

	public string? Description { get; set; }
	public GroupTypeEnum? GroupType { get; set; }

}
