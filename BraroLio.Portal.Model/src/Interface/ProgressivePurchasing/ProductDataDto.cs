namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// Description of a progressive purchasing product
/// </summary>
public class ProductDataDto
{
    /// <summary>
    /// Set if the product can be shared among purchase groups
    /// </summary>
    public bool IsNetwork { get; set; }

    /// <summary>
    /// Time of use definition, when provided
    /// </summary>
    public TimeOfUseDataDto? TimeOfUse { get; set; }
}
