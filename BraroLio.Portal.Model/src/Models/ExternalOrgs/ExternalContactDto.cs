using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

/// <summary>
/// A contact as the external customer system holds it, with its role on the account it was read
/// for; the source of a Contact and its ContactLink.
/// </summary>
public class ExternalContactDto
{
    public int ContactId { get; set; }
    public int ContactLinkId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public ContactType ContactType { get; set; }
    public string? Title { get; set; }
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public ContactMethod? PreferredContactMethod { get; set; }
    public string? Landline { get; set; }
    public string? Mobile { get; set; }
    public string? Email { get; set; }
    public string? AddressLine { get; set; }
    public string? AddressLine2 { get; set; }
    public string? AddressLine3 { get; set; }
    public string? SuburbOrPlaceOrLocality { get; set; }
    public string? StateOrTerritory { get; set; }
    public string? Postcode { get; set; }
    public string? Country { get; set; }
}
