/*
 * Builds the period records for a purchase contract. It collects the product periods of the given
 * products that fall wholly inside the contract dates and sets the contract's status from those
 * periods' statuses, changing the passed contract. It then returns one new PurchaseContractPeriod
 * per selected period, copying the contract's settings.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public static class PurchaseContractPeriodAndStatusGenerator
{
    /// <summary>
    /// A period must start on or after the contract start and end on or before the contract end. A
    /// period crossing either boundary is left out.
    /// </summary>
    public static List<PurchaseContractPeriod> Generate(List<Product> products, PurchaseContract contract)
    {
        // Get all product periods within the contract dates
        var selectedProductPeriods = products
            .SelectMany(x => x.ProductPeriods)
            .Where(p => p.PeriodStartDate >= contract.ContracteFromDate
                        && p.PeriodEndDate <= contract.ContractToDate).ToList();
        
        #region Determine the contract status

        // Any Active period makes the contract Active. Otherwise it becomes Pending if all are
        // Pending, or Inactive if all are Expired. A mix such as Pending plus Expired leaves the
        // status unchanged. With no selected periods, Any is false and All is true, so the status
        // becomes Pending.
        if (selectedProductPeriods.Any(period => period.Status == PPStatusEnum.Active))
        {
            contract.ContractStatus = PPStatusEnum.Active;
        }
        else if (selectedProductPeriods.All(period => period.Status == PPStatusEnum.Pending))
        {
            contract.ContractStatus = PPStatusEnum.Pending;
        }
        else if (selectedProductPeriods.All(period => period.Status == PPStatusEnum.Expired))
        {
            contract.ContractStatus = PPStatusEnum.Inactive;
        }

        #endregion
        
        // Each record reads DateTime.UtcNow separately, so its created and modified stamps may
        // differ slightly.
        return selectedProductPeriods.Select(selectedProductPeriod =>
            new PurchaseContractPeriod
            {
                PurchaseContractId = contract.PurchaseContractId,
                ProductPeriodId = selectedProductPeriod.ProductPeriodId,
                Active = contract.Active,
                SubmitTime = contract.SubmitTime,
                ResponseTime = contract.ResponseTime,
                ForceNominationDays = contract.ForceNominationDays,
                MaxNominations = contract.MaxNominations,
                MaxVolumePerNomination = contract.MaxVolumePerNomination,
                VolumeIncrement = contract.VolumeIncrement,
                MandatoryPercentage = contract.MandatoryPercentage,
                CreatedDateTimeUtc = DateTime.UtcNow,
                ModifiedTimeStampUtc = DateTime.UtcNow
            }
        ).ToList();
    }
}
