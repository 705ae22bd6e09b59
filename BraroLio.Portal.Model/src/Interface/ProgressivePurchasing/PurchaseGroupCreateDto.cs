/*
 * Carries the fields for creating a purchase group and copies them onto a PurchaseGroup entity.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseGroupCreateDto
{
    public string? PurchaseGroupName { get; set; }
    
    public string? IconUrl { get; set; }

    public int CustomerId { get; set; }

    /// <summary>
    /// A null name or icon leaves the entity's value unchanged, but CustomerId is always written,
    /// so an unset 0 overwrites it.
    /// </summary>
    public void ApplyTo(PurchaseGroup entity)
    {
        if( PurchaseGroupName != null )
        {
            entity.PurchaseGroupName = PurchaseGroupName;
        }
        
        if (IconUrl != null)
        {
            entity.IconUrl = IconUrl;
        }
        
        entity.CustomerId = CustomerId;
    }
}
