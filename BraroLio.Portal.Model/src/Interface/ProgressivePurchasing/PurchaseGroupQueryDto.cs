namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
/// <summary>
/// Filters for listing purchase groups; a null property adds no filter.
/// </summary>
public class PurchaseGroupQueryDto : QueryRequest
{
    /// <summary>
    /// Name of the purchase group
    /// </summary>
    public string? PurchaseGroupName { get; set; }

    /// <summary>
    /// List of Purchase group ID's to filter by
    /// </summary>
    public int[]? PurchaseGroupIdList { get; set; }

    /// <summary>
    /// When set, limits results to groups of this customer.
    /// </summary>
    public int? CustomerId { get; set; }
}
