using System.ComponentModel.DataAnnotations;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Flattens a ContactLink and its Contact into one record; FullAddress is computed once at
/// conversion and is not kept in step if the address parts are later changed.
/// </summary>
public class ContactDataDto
{
    /// <summary>
    /// Gets or sets the Id of the contact.
    /// </summary>

    public  int ContactId { get; set; }

    /// <summary>
    /// Gets the AccountId of the object. 
    /// </summary>
    public int AccountId { get; set; }

    /// <summary>
    /// the Contact type property.. Authorised Representative, Executive Officer etc..
    /// </summary>
    public ContactType ContactType { get; set; }
    /// <summary>
    /// the Title property.. Mr, Mrs, Miss etc..
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Gets or sets the first name of the contact.
    /// </summary>

    public  string FirstName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the lastname of the contact.
    /// </summary>

    public  string LastName { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the value indicating the Preferred contact method.
    /// </summary>

    public ContactMethod? PreferredContactMethod { get; set; }

    /// <summary>
    ///Gets or sets the contact landline number.
    /// </summary>
    public string? Landline { get; set; }

    /// <summary>
    /// Gets or sets the contact Mobile number.
    /// </summary>
    public string? Mobile { get; set; }

    /// <summary>
    /// Gets or sets the contact email.
    /// </summary>
    public string? Email { get; set; }

    /// <summary>
    /// Gets or sets the address of the contact.
    /// </summary>
    public string? AddressLine { get; set; }

    /// <summary>
    /// Gets or sets the address2 of the contact.
    /// </summary>
    public string? AddressLine2 { get; set; }

    /// <summary>
    /// Gets or sets the address3 of the contact.
    /// </summary>
    public string? AddressLine3 { get; set; }

    /// <summary>
    /// Gets or sets the place of the contact.
    /// </summary>
    public string? SuburbOrPlaceOrLocality { get; set; }

    /// <summary>
    /// Gets or sets the state of the contact.
    /// </summary>
    public string? StateOrTerritory { get; set; }

    /// <summary>
    /// Gets or sets the pincode of the contact.
    /// </summary>
    public string? Postcode { get; set; }

    /// <summary>
    /// Gets or sets the country of the contact.
    /// </summary>
    public string? Country { get; set; }

    /// <summary>
    /// Gets or sets the full address of the contact.
    /// </summary>
    public string? FullAddress { get; set; }

    /// <summary>
    /// Converts from Entity to Model version 
    /// </summary>
    /// <param name="contactLink"></param>
    /// <returns>the Contact Model</returns>
    public static explicit operator ContactDataDto(ContactLink contactLink)
         => new()
         {
             ContactId = contactLink.Contact.ContactId,
             AccountId = contactLink.AccountId,
             ContactType = contactLink.ContactType,
             Title = contactLink.Contact.Title,
             FirstName = contactLink.Contact.FirstName,
             LastName = contactLink.Contact.LastName,
             PreferredContactMethod = contactLink.Contact.PreferredContactMethod ?? default(ContactMethod?),
             Landline = contactLink.Contact.Landline,
             Mobile = contactLink.Contact.Mobile,
             Email = contactLink.Contact.Email,
             AddressLine = contactLink.Contact.AddressLine,
             AddressLine2 = contactLink.Contact.AddressLine2,
             AddressLine3 = contactLink.Contact.AddressLine3,
             SuburbOrPlaceOrLocality = contactLink.Contact.SuburbOrPlaceOrLocality,
             StateOrTerritory = contactLink.Contact.StateOrTerritory,
             Postcode = contactLink.Contact.Postcode,
             Country = contactLink.Contact.Country,
             FullAddress = GetFullContactAddress(contactLink)
         };

    /// <summary>
    /// Concatinates contact address
    /// </summary>
    /// <param name="contactLink"></param>
    /// <returns></returns>
    public static string GetFullContactAddress(ContactLink contactLink)
    {
        // Stays empty when every address part is null or empty.
        string fullAddress = string.Empty;

        // Any failure while building, such as a null Contact, surfaces as a generic exception; the
        // original exception is not attached.
        try
        {
            //  Concatinate 3 line address without white space
            var addressLineString = new[] { contactLink.Contact.AddressLine.GetStringOrEmpty(), contactLink.Contact.AddressLine2.GetStringOrEmpty(), contactLink.Contact.AddressLine3.GetStringOrEmpty() }; 
            // Street lines are joined with ", " and empty ones dropped, e.g. "1 Main St", null,
            // "Unit 2" gives "1 Main St, Unit 2".
            fullAddress = string.Join(", ", addressLineString.Where(str => !string.IsNullOrEmpty(str)));

            //  Concatinate last line address withespace
            var stateAndZip = new[] { contactLink.Contact.SuburbOrPlaceOrLocality.GetStringOrEmpty(), contactLink.Contact.StateOrTerritory.GetStringOrEmpty(), contactLink.Contact.Postcode.GetStringOrEmpty(), contactLink.Contact.Country.GetStringOrEmpty() };
            // Locality, state, postcode and country are joined with single spaces, e.g. "Sydney
            // NSW 2000 Australia".
            var stateAndZipString = string.Join(" ", stateAndZip.Where(i => !string.IsNullOrEmpty(i)));

            // The locality part is appended only when there is also a street part; with no street
            // lines the result stays empty even if locality, state, postcode or country are set.
            if (fullAddress.GetStringOrEmpty() != "" && stateAndZipString.GetStringOrEmpty() != "")
            {
                // Example: "1 Main St, Unit 2" and "Sydney NSW 2000" give "1 Main St, Unit 2,
                // Sydney NSW 2000".
                fullAddress = fullAddress + ", " + stateAndZipString;
            }
        }
        catch (Exception e)
        {
            throw new Exception("Error in GetFullAddress Method");
        }
        
        return fullAddress;
    }
}
