namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups;

/// <summary>
/// A customer of the organisation offered in the purchase group's customer picker.
/// </summary>
public class PurchaseGroupCustomerItem
{
    public int CustomerId { get; set; }
    public string CustomerCode { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
}
