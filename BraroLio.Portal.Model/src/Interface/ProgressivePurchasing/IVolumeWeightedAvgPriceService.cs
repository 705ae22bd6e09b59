namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// Computes the volume weighted average price for one contract period.
/// </summary>
public interface IVolumeWeightedAvgPriceService
{ 
    /// <summary>
    /// Calculates the volume weighted av. Price.
    /// </summary>
    /// <param name="purchaseContractPeriodId">The purchase contract period identifier.</param>
    /// <returns>Task&lt;System.Decimal&gt;.</returns>
    Task<decimal> CalculateVolumeWeightedAveragePriceAsync(int purchaseContractPeriodId);
}
