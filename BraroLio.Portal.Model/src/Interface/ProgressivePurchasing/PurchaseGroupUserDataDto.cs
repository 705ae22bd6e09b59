namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
/// <summary>
/// Links one user to one purchase group by their IDs.
/// </summary>
public class PurchaseGroupUserDataDto
{
    /// <summary>
    /// Unique ID of the user
    /// </summary>
    public int UserId { get; set; }

    /// <summary>
    /// Purchase group
    /// </summary>
    public int PurchaseGroupId { get; set; }
}
