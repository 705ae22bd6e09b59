namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Identifies the change types of the invoice line adjustment.
/// </summary>
public enum InvoiceLineAdjustmentChangeTypes : int
{
    /// <summary>
    /// Change of adjustment value or units value
    /// </summary>
    Modified,
    /// <summary>
    /// New adjustment - new row
    /// </summary>
    New,
    /// <summary>
    /// Existing adjustment value has been zeroed
    /// </summary>
    Deleted
}
