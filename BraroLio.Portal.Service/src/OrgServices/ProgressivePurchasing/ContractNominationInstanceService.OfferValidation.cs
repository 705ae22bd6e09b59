/*
 * Checks that submitted offer items match exactly the stored, non-deleted offers that have a
 * volume for the nomination found by nominationNumber, and returns the nomination id with those
 * offer entities. It loads the nomination, rejects duplicate incoming ids, then compares both
 * sorted id lists, throwing an argument exception on any mismatch.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using OrgSect = BraroLio.Portal.Model.Entities.ProgressivePurchasing;


namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

/// <summary>
///     Service for performing actions on a specific contract nomination instance
/// </summary>
public partial class ContractNominationInstanceService : IContractNominationInstance, IEntityInstance<ContractNominationDataDto, ContractNominationUpdateDto>
{
    private async Task<(int, List<NominationOffer>)> ValidateOfferInputFormOrThrow(List<NominationOfferItemDto> offerItems)
    {
        // SingleOrDefaultAsync also throws if more than one nomination shares the number.
        var contractNomination = (await internalContext.CoreRepo.ContractNominations.Items
                .Where(x => x.NominationNumber == nominationNumber)
                .Select(x => new { x.ContractNominationId, x.NominationStatusId, x.PurchaseContractPeriodId })
                .SingleOrDefaultAsync())
            ?? throw new AlsalioArgumentException("Contract nomination not found");


        // Sorting before Distinct keeps the list ordered for SequenceEqual below; ids [3,1,3]
        // become [1,3], whose count 2 differs from 3, so duplicates are rejected.
        var incomingOfferIds = offerItems.Select(x => x.OfferId).OrderBy(x => x).Distinct().ToList();
        if (incomingOfferIds.Count != offerItems.Count)
            throw new AlsalioArgumentException("Invalid offer items");

        // Offers without a volume are excluded, so they need not appear in the input.
        var nominationOffers = await internalContext.CoreRepo.NominationOffers.Items
            .Where(x => !x.IsDeleted && x.ContractNominationId == contractNomination.ContractNominationId && x.OfferVolume.HasValue)
            .ToListAsync();

        var nominationOfferIds = nominationOffers.Select(x => x.OfferId).OrderBy(x => x).Distinct().ToList();
        // Both lists are sorted and distinct, so this requires identical id sets.
        if (!incomingOfferIds.SequenceEqual(nominationOfferIds))
            throw new AlsalioArgumentException("Offer items doesn't match");
        return (contractNomination.ContractNominationId, nominationOffers);
    }
}
