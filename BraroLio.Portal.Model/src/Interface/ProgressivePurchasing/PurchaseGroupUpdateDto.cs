using BraroLio.Portal.Model.Entities.ProgressivePurchasing;


namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;
/// <summary>
/// Only the icon URL can be changed through this request.
/// </summary>
public class PurchaseGroupUpdateDto
{

    public string? IconUrl { get; set; }

    /// <summary>
    /// Apply the allowed updates to the given entity
    /// </summary>
    /// <param name="entity">Entity to update</param>
    public void ApplyTo(PurchaseGroup entity)
    {
        // Null keeps the current icon; an empty string is still applied.
        if (IconUrl != null)
        {
            entity.IconUrl = IconUrl;
        }
    }
}
