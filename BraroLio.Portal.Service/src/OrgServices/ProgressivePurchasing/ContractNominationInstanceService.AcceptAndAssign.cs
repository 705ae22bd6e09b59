/*
 * Records a trader's accept or reject decision on each nomination offer, and reassigns the
 * nomination identified by nominationNumber to a trader. The price update validates the input,
 * stamps each offer with the decision and the current login, saves, sets the nomination's overall
 * status, recomputes the contract period's volume-weighted average price and starts a
 * notification. Assignment checks trader-group membership before saving. Both methods return the
 * refreshed data from DataAsync.
 */
using Common.Extensions;
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Data;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using Humanizer;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using System.Dynamic;
using FluentValidation.Results;
using System.Linq.Dynamic.Core.Tokenizer;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public partial class ContractNominationInstanceService
    : IContractNominationInstance, IEntityInstance<ContractNominationDataDto, ContractNominationUpdateDto>
{
    public async Task<ContractNominationDataDto> UpdateNominationOfferPricesAsync(List<NominationOfferItemDto> offerItems)
    {
        (int nominationId, List<NominationOffer> offers) = await ValidateOfferInputFormOrThrow(offerItems);

        foreach (var item in offers)
        {
            // First throws if an offer has no matching item, so this relies on
            // ValidateOfferInputFormOrThrow returning only offers whose ids appear in offerItems.
            var matchingOfferItem = offerItems.First(o => o.OfferId == item.OfferId);
            // Accepted is compared with "is true", so a null or false value leaves the offer at
            // OfferSubmitted and only an explicit true accepts it.
            item.StatusId = matchingOfferItem.Accepted is true ? NominationStatusEnum.Accepted : NominationStatusEnum.OfferSubmitted;
            item.AcceptedBy = internalContext.EntityLogin.UserIdentifier;
            item.AcceptedName = internalContext.EntityLogin.Name;
            item.AcceptedUtc = DateTime.UtcNow;
        }
        // Saves the offer changes before the overall status update and the price recalculation
        // run.
        await internalContext.CoreRepo.SaveChangesAsync();
        // This is true only when every item is explicitly false. For example, [false, null] gives
        // false, so the status becomes FinalOfferSubmitted. An empty list gives true, so the
        // status becomes TenderRejected.
        var noOfPriceAccepted = offerItems.All(o => o.Accepted == false);
        var newStatus = new UpdateNominationStatusDto
        {
            NominationNumber = nominationNumber,
            NewStatus = noOfPriceAccepted ? NominationStatusEnum.TenderRejected : NominationStatusEnum.FinalOfferSubmitted
        };
        await statusUpdateService.UpdateNominationStatusAsync(newStatus);

        // When no contract period contains this nomination, the average-price recalculation is
        // skipped.
        var contractPeriod = await internalContext.CoreRepo.PurchaseContractPeriods.Items.Where(x => x.ContractNominations.Any(n => n.NominationNumber == nominationNumber)).FirstOrDefaultAsync();
        if (contractPeriod != null)
        {
            contractPeriod.VolumeWeightedAvgPrice = await _priceService.CalculateVolumeWeightedAveragePriceAsync(contractPeriod.PurchaseContractPeriodId);
            await internalContext.CoreRepo.SaveChangesAsync();
        }

        //send accepted/rejected offer notification email to trader
        await asyncService.StartNominationNotificationProcessAsync(nominationId, 0, false);

        return await DataAsync();
    }

    public async Task<ContractNominationDataDto> UpdateAssigneeAsync(AssignTraderRequestDto dto)
    {
        var nomination = await internalContext.CoreRepo.ContractNominations.Items.SingleOrDefaultAsync(x => x.NominationNumber == nominationNumber);
        if (nomination == null) throw new AlsalioNotFoundException($"Not found nomination number: {nominationNumber}");

        // Runs after the existence check, so an unknown nomination fails first. Nothing is saved
        // if either check throws.
        if (!IsTraderMember(dto.AssigneeId))
            throw new global::Common.Exceptions.AlsalioBadRequestException($"User {dto.AssigneeId} doesn't belong to any PP Trader group", null);

        nomination.AssigneeId = dto.AssigneeId;
        await internalContext.CoreRepo.SaveChangesAsync();

        // The status is read after the save. Reassigning a nomination in any other status still
        // saves the new assignee but sends no email.
        if (nomination.NominationStatusId == NominationStatusEnum.AwaitingTrader)
        {
            await asyncService.StartNominationNotificationProcessAsync(nomination.ContractNominationId, 0, true); //send nomination request assignment email to trader
        }

        return await DataAsync();
    }
}
