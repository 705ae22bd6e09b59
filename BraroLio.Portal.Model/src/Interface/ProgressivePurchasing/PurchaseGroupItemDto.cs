using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
/// <summary>
/// Flattened view of a purchase group with its owning org and customer codes and names.
/// </summary>
public class PurchaseGroupItemDto
{
    /// <inheritdoc />
    public PurchaseGroupItemDto()
    {
    }

    /// <inheritdoc />
    public PurchaseGroupItemDto(int purchaseGroupId)
    {
        // Only the ID is set; the name and code strings stay null.
        PurchaseGroupId = purchaseGroupId;
    }
    
    /// <inheritdoc />
    public PurchaseGroupItemDto(PurchaseGroup source)
    {
        PurchaseGroupId = source.PurchaseGroupId;
        PurchaseGroupName = source.PurchaseGroupName;
        PurchaseGroupCode = source.PurchaseGroupCode;
        OrgId = source.OrgId;
        // Needs source.Org and source.Customer loaded, since their codes and names are read
        // directly here.
        OrgCode = source.Org.OrgCode;
        OrgName = source.Org.OrgName;
        CustomerId = source.CustomerId;
        CustomerCode = source.Customer.CustomerCode;
        CustomerName = source.Customer.CustomerName;
        IconUrl = source.IconUrl;
    }

    /// <summary>
    /// ID of the purchase group
    /// </summary>
    public int PurchaseGroupId { get; set; }

    /// <summary>
    /// Name of the purchase group
    /// </summary>
    public string PurchaseGroupName { get; set; }

    /// <summary>
    /// Code of the purchase group
    /// </summary>
    public string PurchaseGroupCode { get; set; }

    /// <summary>
    /// Organisation which owns this
    /// </summary>
    public int OrgId { get; set; }

    /// <summary>
    /// Organisation code
    /// </summary>
    public string OrgCode { get; set; }

    /// <summary>
    /// Organisation Name
    /// </summary>
    public string OrgName { get; set; } = string.Empty;
    
    /// <summary>
    /// Customer which belongs to this
    /// </summary>
    public int CustomerId { get; set; }
    
    /// <summary>
    /// Customer code
    /// </summary>
    public string CustomerCode { get; set; }
    
    /// <summary>
    /// Customer Name
    /// </summary>
    public string CustomerName { get; set; } = string.Empty;

    /// <summary>
    /// Icon URL
    /// </summary>
    public string? IconUrl { get; set; }
}
