/*
 * Computes a volume-weighted average price for one purchase contract period. One query loads that
 * period's nominations with their non-deleted offers. The rows are then split by nomination status
 * into three groups, each contributing volume times price plus volume. The summed value is divided
 * by the summed volume.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class VolumeWeightedAvgPriceService : IVolumeWeightedAvgPriceService
{
    private readonly ICoreRepo _coreRepo;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="coreRepo"></param>
    public VolumeWeightedAvgPriceService(ICoreRepo coreRepo)
    {
        _coreRepo = coreRepo;
    }

    /// <summary>
    /// Calculates the volume-weighted average price (VWAP) for a given purchase contract period.
    /// </summary>
    /// <param name="purchaseContractPeriodId">The identifier of the purchase contract period.</param>
    /// <returns>The calculated volume-weighted average price as a decimal.</returns>
    public async Task<decimal> CalculateVolumeWeightedAveragePriceAsync(int purchaseContractPeriodId)
    {
        // The projection keeps the query to the needed columns, and offers with IsDeleted set are
        // dropped here, before any grouping.
        var purchaseContractNominations = await _coreRepo.ContractNominations.Items
            .Where(x => x.PurchaseContractPeriodId == purchaseContractPeriodId)
            .Select(x => new
            {
                x.NominationStatusId,
                x.PurchasedVolume,
                x.PurchasedPrice,
                Offers = x.NominationOffer
                    .Where(o => o.IsDeleted == false)
                    .Select(o => new
                    {
                        o.StatusId,
                        o.AcceptedVolume,
                        o.AcceptedPrice,
                        o.OfferVolume,
                        o.OfferPrice,
                    })
            })
            .ToListAsync();

        // Ready nominations contribute their own purchased volume and price, not their offers.
        var selectedBidAtPrice = purchaseContractNominations
            .Where(x => x.NominationStatusId == NominationStatusEnum.Ready)
            .ToList();

        // Declined nominations contribute their offers' accepted volume and price.
        var offersWithdrawn = purchaseContractNominations
            .Where(x => x.NominationStatusId == NominationStatusEnum.Declined)
            .SelectMany(x => x.Offers)
            .ToList();

        // Submitted nominations contribute only offers whose StatusId equals Ready, at the offered
        // volume and price.
        var offers = purchaseContractNominations
            .Where(x => x.NominationStatusId == NominationStatusEnum.Submitted)
            .SelectMany(x => x.Offers)
            .Where(o => o.StatusId == NominationStatusEnum.Ready)
            .ToList();

        var weightedAveragePrice = selectedBidAtPrice.Sum(x => x.PurchasedVolume * x.PurchasedPrice);
        var withdrawnNominations = offersWithdrawn.Sum(offer => (decimal)offer.AcceptedVolume * offer.AcceptedPrice);
        var balanceNominations = offers.Sum(offer => (decimal?)offer.OfferVolume * offer.OfferPrice);
        var repliedBBidTotalVolumes = selectedBidAtPrice.Sum(x => x.PurchasedVolume);
        var withdrawnTotalVolumes = offersWithdrawn.Sum(offer => offer.AcceptedVolume);
        var bidTotalVolumes = offers.Sum(offer => offer.OfferVolume);
        // Example: a Ready nomination of 10 at 5 gives 50, a Declined offer of 5 at 4 gives 20,
        // and a Submitted offer of 5 at 6 gives 30, so 100 divided by 20 returns 5.
        var totalBidSum = repliedBBidTotalVolumes + withdrawnTotalVolumes + bidTotalVolumes;
        var lwa = 0m;

        // With no matching volume the division is skipped and 0 is returned, which avoids a
        // divide-by-zero exception.
        if (totalBidSum != 0)
        {
            // GetValueOrDefault turns a null quotient into 0.
            lwa = ((weightedAveragePrice + withdrawnNominations + balanceNominations) / totalBidSum)
                .GetValueOrDefault();
        }

        return lwa;
    }
}
