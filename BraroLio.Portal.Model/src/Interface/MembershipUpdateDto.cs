/*
 * Applies optional group and user changes to a Membership by resolving each supplied value against
 * the passed queryables. A validator restricts the name formats and requires a positive UserId.
 */
using System.Linq;
using Common.Exceptions;
using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class MembershipUpdateDto
{
    public string? GroupName { get; set; }
    public string? OrgUserName { get; set; }
    public int? UserId { get; set; }
    public int? GroupId { get; set; }

    /// <summary>
    /// Each non-null field triggers a lookup; a missing match throws
    /// AlsalioInvalidReferenceException carrying the searched value. The name lookup runs before
    /// the ID lookup, so when both are set the ID result wins, but a name that matches nothing
    /// still throws first. Example: GroupName "A" and GroupId 7 set Group to group 7. If several
    /// rows share a name, the first row returned is used.
    /// </summary>
    public void ApplyTo(Membership entity, IQueryable<Group> groups, IQueryable<User> users)
    {
        if (GroupName != null)
        {
            entity.Group =  groups.Where(x=>x.GroupName == GroupName).FirstOrDefault()?? throw new AlsalioInvalidReferenceException(GroupName);
        }
        if (GroupId != null)
        {
            entity.Group =  groups.Where(x=>x.GroupId == GroupId).FirstOrDefault()?? throw new AlsalioInvalidReferenceException(GroupId?.ToString());
        }

        if (OrgUserName != null)
        {
            entity.User =  users.Where(x=>x.OrgUserName == OrgUserName).FirstOrDefault()?? throw new AlsalioInvalidReferenceException(OrgUserName);
        }
        if (UserId != null)
        {
            entity.User =  users.Where(x=>x.UserId == UserId).FirstOrDefault()?? throw new AlsalioInvalidReferenceException(UserId?.ToString());
        }
    }
}

public class MembershipUpdateDtoValidator : AbstractValidator<MembershipUpdateDto>
{
    public MembershipUpdateDtoValidator()
    {
        // The When clause skips null names, but an empty string still fails NotEmpty. Text must be
        // at most 50 characters and match the configured pattern.
        RuleFor(x => x.GroupName).NotEmpty().MaximumLength(50).Matches(Constants.Options.CodenameValidation).When(x => x.GroupName != null);
        RuleFor(x => x.OrgUserName).NotEmpty().MaximumLength(50).Matches(Constants.Options.CodenameValidation).When(x => x.OrgUserName != null);
        // NotNull always passes under this When condition; Must does the real check, so a UserId
        // of 0 or below fails.
        RuleFor(x => x.UserId).NotNull().Must(x => x.HasValue && x.Value > 0).When(x => x.UserId.HasValue);
    }
}
