/*
 * Ways to reach a contact, numbered 1 to 4 starting at BillingAddress.
 */
namespace BraroLio.Portal.Model.Enums;

public enum ContactMethod
{
    BillingAddress = 1,
    SupplyAddress,
    Email,
    Phone
}
