/*
 * Filters for querying grants, extending QueryRequest; every filter is nullable, including a grant
 * ID list and a from/to pair bounding the expiry time.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class GrantQueryDto : QueryRequest
{
	public int[]? GrantIdList { get; set; }

	public string? GroupName { get; set; }
	public string? ResourceName { get; set; }
	public Permission? Permission { get; set; }

	public DateTime? FromExpiresDateTimeUtc { get; set; }
	public DateTime? ToExpiresDateTimeUtc { get; set; }

	public bool? Deny { get; set; }
	public bool? Clear { get; set; }

}
