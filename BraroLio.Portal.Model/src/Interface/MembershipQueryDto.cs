/*
 * Defines membership query filters, all of them nullable, plus list and download validators that
 * add no rules of their own.
 */
using System.Linq.Expressions;
using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class MembershipQueryDto : QueryRequest
{
    public string? GroupName { get; set; }
    public int? GroupId { get; set; }
    public string? OrgUserName { get; set; }
    public string? OrgUserId  { get; set; }
    public int? UserId { get; set; }
    public int[]? MembershipIdList { get; set; }
}

public class MembershipQueryRequestValidator : QueryRequestValidator<MembershipQueryDto>
{
    public MembershipQueryRequestValidator()
    {
    }
}

public class MembershipDownLoadQueryValidator : DownloadQueryRequestValidator<MembershipQueryDto>
{
    public MembershipDownLoadQueryValidator()
    {
    }
}
