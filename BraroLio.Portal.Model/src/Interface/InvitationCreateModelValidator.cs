/*
 * Invitation creation validator that adds no rules beyond those of its base class,
 * InvitationCreateValidator.
 */
namespace BraroLio.Portal.Model.Interface;

public class InvitationCreateModelValidator : InvitationCreateValidator
{
    public InvitationCreateModelValidator()
    {
    }
}
