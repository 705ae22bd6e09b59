/*
 * Updates and soft-deletes nomination offers for the nomination named by the instance's
 * nominationNumber field. Both methods first refuse to act when that nomination's locked status is
 * Locked, then load the offer by its id and throw when it is missing. Each change is saved
 * together with an event log entry for the offer's nomination. An update returns a fresh DataAsync
 * result; a deletion that leaves no undeleted offers moves the nomination back to Draft through
 * the status update service.
 */
using Common.Exceptions;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    public partial class ContractNominationInstanceService : IContractNominationInstance
    {

        ///<inheritdoc/>
        public async Task<ContractNominationDataDto> CounterOfferUpdatePartialAcceptanceAsync(NominationOfferItemDto item)
        {
            // When no nomination matches, FirstOrDefaultAsync yields the enum's default value, and
            // only Locked stops the update.
            var lockedStatus = await internalContext.CoreRepo.ContractNominations.Items.Where(x => x.NominationNumber == nominationNumber).Select(n => n.NominationLockedStatusId).FirstOrDefaultAsync();
            if (lockedStatus == NominationLockedStatusEnum.Locked)
            {
                throw new AlsalioArgumentException("Nomination is in locked status which cannot be updated");
            }
            //validation
            var result = item.OfferPrice == null
                ? await new PartialAcceptanceUpdateDtoValidator().ValidateAsync(item)
                : await new CounterOfferUpdateDtoValidator().ValidateAsync(item);
            // A null OfferPrice picks the partial acceptance validator, otherwise the counter
            // offer validator; all error messages are joined one per line.
            if (!result.IsValid)
            {
                throw new AlsalioArgumentException(string.Join(Environment.NewLine, result.Errors.Select(x => x.ErrorMessage)));
            }

            //update
            var offer = await internalContext.CoreRepo.NominationOffers.Items.Where(x => x.OfferId == item.OfferId).SingleOrDefaultAsync();
            if (offer == null)
            {
                throw new AlsalioArgumentException("Item not found");
            }
            // The values are copied as given, so a null OfferPrice clears the stored offer price.
            offer.AcceptedPrice = item.AcceptedPrice;
            offer.AcceptedVolume = item.AcceptedVolume;
            offer.OfferPrice = item.OfferPrice;
            offer.OfferVolume = item.OfferVolume;
            // The event is added before saving so it is written by the same SaveChangesAsync call
            // as the offer.
            internalContext.CoreRepo.Events.Add(AdditionalEventLog(offer.ContractNominationId, "Counter Offer has been updated"));
            await internalContext.CoreRepo.SaveChangesAsync();
            return await DataAsync();
        }

        ///<inheritdoc/>
        public async Task<bool> DeleteNominationOfferAsync(int id)
        {
            if (id <= 0)
            {
                throw new AlsalioArgumentException("Id cannot be less than or equal to 0");
            }
            var lockedStatus = await internalContext.CoreRepo.ContractNominations.Items.Where(x => x.NominationNumber == nominationNumber).Select(n => n.NominationLockedStatusId).FirstOrDefaultAsync();
            if (lockedStatus == NominationLockedStatusEnum.Locked)
            {
                throw new AlsalioArgumentException("Nomination is in locked status which cannot be updated");
            }
            var deleteOffer = await internalContext.CoreRepo.NominationOffers.Items.Where(x => x.OfferId == id).SingleOrDefaultAsync();

            if (deleteOffer == null)
            {
                throw new AlsalioArgumentException("Item not found");
            }
            // The row stays in place and is only flagged as deleted.
            deleteOffer.IsDeleted = true;
            internalContext.CoreRepo.Events.Add(AdditionalEventLog(deleteOffer.ContractNominationId, "Counter Offer has been deleted"));
            // Saving before the AnyAsync query lets the database already see this offer as
            // deleted.
            await internalContext.CoreRepo.SaveChangesAsync();
            var nominationId = deleteOffer.ContractNominationId;
            var anyOfferLeft = await internalContext.CoreRepo.NominationOffers.Items.AnyAsync(x => x.ContractNominationId == nominationId && !x.IsDeleted);
            if (!anyOfferLeft)
            {
                // The check uses the offer's ContractNominationId, but the status change goes by
                // nominationNumber.
                await statusUpdateService.UpdateNominationStatusAsync(new UpdateNominationStatusDto { NominationNumber = nominationNumber, NewStatus = NominationStatusEnum.Draft });
            }
            return true;
        }
    }

}
