/*
 * Checks the explicit conversions from entities to data transfer objects. One test covers an
 * invitation: its org code, its two users and its status, which is derived from acceptance and
 * expiry. The other covers a contact link, whose full address is assembled from the street lines
 * and the locality.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Tests.Model;

public class DtoConversionTests
{
    [Fact]
    public void An_invitation_shows_its_sender_and_the_user_it_made_once_accepted()
    {
        var invitation = new Invitation
        {
            InvitationId = 7,
            OrgId = 3,
            Org = new Org { OrgCode = "A1" },
            UserId = 11,
            User = new User { UserId = 11, Login = new Login { UserIdentifier = "auth|11", UserName = "Sam" } },
            CreatedUserId = 12,
            CreatedUser = new User { UserId = 12, OrgUserName = "ann" },
            Email = "ann@example.com",
            Token = "tok",
            Groups = "Staff",
            ExpiresUtc = DateTime.UtcNow.AddDays(-1),
            IsAccepted = true,
        };

        // The cast runs the DTO's conversion, which reads the navigation properties set above
        // (Org, User, CreatedUser), so these must be loaded for the fields to fill.
        var dto = (InvitationDataDto)invitation;

        // The creating-user fields come from User's login and the accepted-user fields come from
        // CreatedUser, so the tuple pairs auth|11 and Sam with 12 and ann.
        Assert.Equal(("A1", "auth|11", "Sam", 12, "ann"),
            (dto.OrgCode, dto.CreatingUserIdentifier, dto.CreatingUserName, dto.AcceptedUserId, dto.AcceptedUserName));
        // Acceptance outranks expiry: the invitation expired a day ago yet reads Accepted.
        Assert.Equal(InvitationStatus.Accepted, dto.Status);

        // With acceptance cleared, the past ExpiresUtc alone decides the status, so the same
        // invitation now reads Expired.
        invitation.IsAccepted = false;
        Assert.Equal(InvitationStatus.Expired, ((InvitationDataDto)invitation).Status);
    }

    [Fact]
    public void A_contact_address_joins_its_street_lines_and_adds_the_locality_only_after_a_street()
    {
        var link = new ContactLink
        {
            AccountId = 5,
            Contact = new Contact
            {
                ContactId = 9, Title = "Ms", AddressLine = "1 Main St", AddressLine3 = "Unit 2",
                SuburbOrPlaceOrLocality = "Sydney", StateOrTerritory = "NSW", Postcode = "2000",
            },
        };

        // The street lines are joined with commas, and the missing second line is skipped. The
        // locality, state and postcode follow, separated by spaces.
        Assert.Equal("1 Main St, Unit 2, Sydney NSW 2000", ((ContactDataDto)link).FullAddress);

        link.Contact.AddressLine = link.Contact.AddressLine3 = null;
        // With no street line the locality is dropped as well, so the result is empty rather than
        // "Sydney NSW 2000".
        Assert.Equal(string.Empty, ((ContactDataDto)link).FullAddress);
    }
}
