/*
 * Computes purchased and pending volumes for a purchase contract period, and derives product names
 * and codes from a region or date period.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Service;

public interface IPpCommonService
{
    Task<double> CalculatePurchasedVolumeAsync(int purchaseContractPeriodId);

    Task<double> CalculatePendingVolumeAsync(int purchaseContractPeriodId);

    string GetTtProductName(string region);

    string GetTtProductCode(string ttProductCode, string datePeriod, DateOnly compareDate);
}
