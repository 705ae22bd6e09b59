/*
 * Links one contact to one account with a ContactType, carrying a local link id and a non-nullable
 * external link id.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

public class ContactLink
{
    public ContactType ContactType { get; set; }
    public int ContactLinkId { get; set; }
    public int ExternalContactLinkId { get; set; }
    public int ContactId { get; set; }
    public int AccountId { get; set; }

    public virtual Contact? Contact { get; set; }
    public virtual Account? Account { get; set; }
}
