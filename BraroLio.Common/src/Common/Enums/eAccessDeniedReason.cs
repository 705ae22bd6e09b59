/*
 * Reasons for refusing access; numbering starts at 1, so 0 names no reason.
 */
using System.ComponentModel.DataAnnotations;

namespace Common.Enums;
public enum eAccessDeniedReason
{
    [Display(Name = "Core Access Needs Alsalio Role")] CoreAccessNeedsAlsalioRole = 1, AccessDenied, NullIdentifier,
    OrganisationNotFound, OrganisationSecurityBreach
}
