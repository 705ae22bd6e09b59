namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The same suspend flag is used per period.
/// </summary>
public interface IPpProductPeriodInstance : IEntityInstance<PpProductPeriodDataDto, PpProductPeriodUpdateDto>
{
    /// <summary>
    /// Suspend Product Period.
    /// </summary>
    /// <param name="isSuspend">if true suspend product period otherwise unsuspend.</param>
    /// <returns>Task&lt;PpProductPeriodDataDto&gt;.</returns>
    Task<PpProductPeriodDataDto> SuspendProductPeriodAsync(bool isSuspend);

    /// <summary>
    /// Gets the Market data from cache(if present there) or from third party service
    /// </summary>
    /// <returns></returns>
    Task<PpProductPeriodMarketDto> GetMarketDataAsync();
}
