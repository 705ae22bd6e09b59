/*
 * Runs the invitation validator against a valid invitation with one address and one group, then
 * against variants of it. A blank group name or a null address must each yield a single error with
 * a fixed message. An empty group list must pass only for the super-admin role.
 */
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Tests.Model;

public class InvitationCreateValidatorTests
{
    /// <summary>
    /// A baseline that passes. Each test takes a fresh copy and changes one field, so a failure
    /// points at that field.
    /// </summary>
    private static InvitationCreateDto Invite() => new()
    {
        EmailAddressList = ["ann@example.com"],
        Role = UserRole.User,
        Groups = ["Staff"],
    };

    [Fact]
    public void An_invitation_to_a_group_passes()
    {
        Assert.True(new InvitationCreateValidator().Validate(Invite()).IsValid);
    }

    [Fact]
    public void A_blank_group_name_is_refused()
    {
        var invite = Invite();
        invite.Groups = ["Staff", ""];

        var result = new InvitationCreateValidator().Validate(invite);

        // A blank entry among valid groups yields exactly one error, worded for the list as a
        // whole.
        Assert.Equal("One or more group are invalid", Assert.Single(result.Errors).ErrorMessage);
    }

    [Fact]
    public void A_missing_address_is_refused_rather_than_thrown()
    {
        var invite = Invite();
        // null! lets the list hold a null despite nullable checks; the validator must report it as
        // an error rather than throw.
        invite.EmailAddressList = ["ann@example.com", null!];

        var result = new InvitationCreateValidator().Validate(invite);

        Assert.Equal("One or more email addresses are invalid", Assert.Single(result.Errors).ErrorMessage);
    }

    [Fact]
    public void Only_a_super_admin_may_be_invited_without_groups()
    {
        var invite = Invite();
        invite.Groups = [];
        // An empty group list fails for the ordinary User role.
        Assert.False(new InvitationCreateValidator().Validate(invite).IsValid);

        // The same empty list passes once the role is SuperAdmin.
        invite.Role = UserRole.SuperAdmin;
        Assert.True(new InvitationCreateValidator().Validate(invite).IsValid);
    }
}
