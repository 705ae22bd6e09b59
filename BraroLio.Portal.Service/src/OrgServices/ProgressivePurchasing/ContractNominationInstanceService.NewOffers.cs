/*
 * Records a batch of offer items against one contract nomination and may advance its status. Every
 * item is validated first. The nomination is then checked for status and lock, and each item is
 * saved as a NominationOffer with one event per item. When a counter offer is made, the
 * notification process starts. When the batch counts as full acceptance, the linked purchase
 * contract period gets a recalculated volume weighted average price. The nomination is looked up
 * by the class's nominationNumber, not by anything in the items, so that value must be set before
 * the call.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection.Metadata;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    public partial class ContractNominationInstanceService : IContractNominationInstance
    {

        /// <summary>
        /// Add new offer items to the contract nomination
        /// </summary>
        /// <returns></returns>
        /// <exception cref="AlsalioArgumentException"></exception>
        public async Task<ContractNominationDataDto> AddNewOfferAsync(List<NominationOfferItemDto> offerItems)
        {

            // All items are validated before any database read, so one bad item throws before
            // anything is written.
            foreach (var offerItem in offerItems)
            {
                // An item with an offer price is checked as a counter offer, and an item without
                // one as a partial acceptance.
                if (offerItem.OfferPrice.HasValue)
                {
                    var result = await (new CounterOfferUpdateDtoValidator()).ValidateAsync(offerItem);
                    if (!result.IsValid)
                    {
                        // All failure messages of the item are joined with newlines into a single
                        // exception.
                        throw new AlsalioArgumentException(string.Join(Environment.NewLine, result.Errors.Select(x => x.ErrorMessage)));
                    }
                }
                else
                {
                    var result = await (new PartialAcceptanceUpdateDtoValidator()).ValidateAsync(offerItem);
                    if (!result.IsValid)
                    {
                        throw new AlsalioArgumentException(string.Join(Environment.NewLine, result.Errors.Select(x => x.ErrorMessage)));
                    }
                }
            }

            // Only the fields used below are projected, and SingleOrDefaultAsync throws if more
            // than one nomination has the same number.
            var contractNomination = await internalContext.CoreRepo.ContractNominations.Items
                .Where(x => x.NominationNumber == nominationNumber)
                .Select(x => new
                {
                    x.ContractNominationId,
                    x.NominationStatusId,
                    x.PurchaseContractPeriodId,
                    x.NominationLockedStatusId,
                    x.AssigneeId
                }).SingleOrDefaultAsync();

            if (contractNomination == null) { throw new AlsalioArgumentException("Contract nomination not found"); }
            // Only these two statuses allow new offers; any other status throws before anything is
            // added.
            if (contractNomination.NominationStatusId != NominationStatusEnum.NominationReviewInProgress && contractNomination.NominationStatusId != NominationStatusEnum.SubmittedCounterOfferMade)
            { throw new AlsalioArgumentException("Contract nomination has to be in Review In Progress or Submitted Counter Offer Made status to add items"); }
            if (contractNomination.NominationLockedStatusId == NominationLockedStatusEnum.Locked)
            { throw new AlsalioArgumentException("Nomination is in locked status which cannot be updated"); }

            // A single item without an offer price marks the whole batch as full acceptance: three
            // items with one null price give true. An empty list gives false.
            var isFullAcceptence = offerItems.Any(x => x.OfferPrice == null);

            foreach (var offerItem in offerItems)
            {
                var nominationOffer = new NominationOffer()
                {
                    ContractNominationId = contractNomination.ContractNominationId,
                    AcceptedPrice = offerItem.AcceptedPrice,
                    AcceptedVolume = offerItem.AcceptedVolume,
                    OfferPrice = offerItem.OfferPrice,
                    OfferVolume = offerItem.OfferVolume,
                };

                internalContext.CoreRepo.NominationOffers.Add(nominationOffer);
                // One event is logged per item, so three items add three events.
                internalContext.CoreRepo.Events.Add(AdditionalEventLog(contractNomination.ContractNominationId, "Counter Offer has been submitted"));
            }

            // Offers and events are committed in one save, before any status change or price
            // calculation runs.
            await internalContext.CoreRepo.SaveChangesAsync();

            // This uses the status read at the start. A nomination already in
            // SubmittedCounterOfferMade keeps that status, and no notification is started here.
            if (contractNomination.NominationStatusId == NominationStatusEnum.NominationReviewInProgress)
            {
                var nominationStatus = new UpdateNominationStatusDto
                {
                    NominationNumber = nominationNumber,
                    NewStatus = isFullAcceptence ? NominationStatusEnum.FullAcceptanceMade : NominationStatusEnum.SubmittedCounterOfferMade
                };
                await statusUpdateService.UpdateNominationStatusAsync(nominationStatus);

                //if counter offer made then start notification logic
                if (nominationStatus.NewStatus == NominationStatusEnum.SubmittedCounterOfferMade)
                {
                    // Notification starts only for the counter offer outcome, not for full
                    // acceptance.
                    await asyncService.StartNominationNotificationProcessAsync(contractNomination.ContractNominationId, 0, false);
                }



            }

            // Full acceptance triggers the price step whatever the starting status was.
            if (isFullAcceptence)
            {
                var purchaseContractPeriod = await internalContext.CoreRepo.PurchaseContractPeriods.Items
                .Where(x => x.PurchaseContractPeriodId == contractNomination.PurchaseContractPeriodId)
                .FirstOrDefaultAsync();


                // If no period matches, the price step is skipped without an error.
                if (purchaseContractPeriod != null)
                {
                    // 1. calculate nomination price based on purchse volume (volume weighted avg price)
                    var purchasePrice = await _priceService.CalculateVolumeWeightedAveragePriceAsync(contractNomination.PurchaseContractPeriodId);

                    // calculate prices and save
                    purchaseContractPeriod.VolumeWeightedAvgPrice = purchasePrice;
                    // This second save writes only the new average price set on the loaded period.
                    await internalContext.CoreRepo.SaveChangesAsync();
                }
            }

            // The returned data is read after both saves, so it reflects the new offers and
            // status.
            return await DataAsync();

        }
    }
}
