namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// Suspend and resume go through one method.
/// </summary>
public interface IPpProductInstance : IEntityInstance<PpProductDataDto, PpProductUpdateDto>
{
    /// <summary>
    /// Suspend Product.
    /// </summary>
    /// <param name="isSuspend">if true suspend product period otherwise unsuspend.</param>
    /// <returns>Task&lt;PpProductDataDto&gt;.</returns>
    Task<PpProductDataDto> SuspendProductAsync(bool isSuspend);
}
