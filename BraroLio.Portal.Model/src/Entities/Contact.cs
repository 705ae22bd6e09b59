/*
 * Holds a person's name, phones, e-mail, postal address and preferred contact method; everything
 * but Title and the two name parts may be null.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// A person who can be contacted about accounts; joined to each account through ContactLink.
/// </summary>
public class Contact
{
    public int ContactId { get; set; }

    public string Title { get; set; }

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

    /// <summary>
    /// Starts as an empty list, so links can be added to a new contact without a null check.
    /// </summary>
    public virtual ICollection<ContactLink> ContactLinks { get; set; } = new List<ContactLink>();
}
