using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
public partial class ContractNominationInstanceService : Model.Interface.ProgressivePurchasing.IContractNominationInstance, Model.Interface.IEntityInstance<Model.Interface.ProgressivePurchasing.ContractNominationDataDto, Model.Interface.ProgressivePurchasing.ContractNominationUpdateDto>
{
    InternalContext internalContext;
    string nominationNumber;
    Model.Interface.ProgressivePurchasing.IContractNominationStatusUpdateService statusUpdateService;
    IAsyncService asyncService;
    readonly Model.Interface.ProgressivePurchasing.IVolumeWeightedAvgPriceService _priceService;
    public ContractNominationInstanceService(InternalContext internalContext, string nominationNumber, Model.Interface.ProgressivePurchasing.IContractNominationStatusUpdateService statusUpdateService, IAsyncService asyncService)
    {
        this.internalContext = internalContext;
        this.nominationNumber = nominationNumber;
        this.statusUpdateService = statusUpdateService;
        this.asyncService = asyncService;
        _priceService = this.internalContext.VolumeWeightedAvgPriceService;
    }
    // Written for the first nomination model (offer relations, requestor, jurisdiction), not built: DataAsync is built in ContractNominationInstanceService.Members.cs (this model's fields).
#if FIRST_NOMINATION_MODEL
    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> DataAsync()
    {
        var nomination = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.PurchaseContractPeriod).ThenInclude(x => x.PurchaseContract).ThenInclude(x => x.MarketingOrg)
            .Include(x => x.PurchaseContractPeriod).ThenInclude(x => x.PurchaseContract).ThenInclude(x => x.PostingOrg).ThenInclude(p => p.AssignedTrader)
            .Include(x => x.Jurisdiction)
            .Include(x => x.NominationType)
            .Include(x => x.AssignedTrader)
            .Include(x => x.Assignee)
            .Include(x => x.Requestor)
            .Include(x => x.NominationOffers).ThenInclude(x => x.OffererRelation)
            .Include(x => x.NominationOffers).ThenInclude(x => x.Creator)
            .Include(x => x.NominationOffers).ThenInclude(x => x.AssigneeRelation)
            .AsNoTracking().FirstOrDefault(x => x.NominationNumber == nominationNumber);

        // DataAsync loads the nomination with FirstOrDefault, so an unknown nominationNumber fails
        // with a null reference exception at this point.
        var childNominations = await GetChildNominationsAsync(nomination.ContractNominationId);
        var nominationHistory = await GetNominationHistoryAsync(nomination.ContractNominationId);
        var data = new Model.Interface.ProgressivePurchasing.ContractNominationDataDto
        {
            ContractNominationId = nomination.ContractNominationId,
            NominationNumber = nomination.NominationNumber,
            NominationTypeId = (int)nomination.NominationTypeId,
            NominationType = nomination.NominationType.Name,
            NominationStatusId = (int)nomination.NominationStatusId,
            Status = nomination.NominationStatusId.GetDescription(),
            Requestor = nomination.Requestor.Name,
            MarketingOrg = nomination.PurchaseContractPeriod.PurchaseContract.MarketingOrg.Name,
            CompanyName = nomination.PurchaseContractPeriod.PurchaseContract.PostingOrg.Name,
            BaseContract = nomination.PurchaseContractPeriod.PurchaseContract.ContractNumber,
            BaseContractId = nomination.PurchaseContractPeriod.PurchaseContractPeriodId,
            Commodity = nomination.PurchaseContractPeriod.PurchaseContract.CommodityTypeId,
            Jurisdiction = nomination.Jurisdiction.Name,
            StartDate = nomination.ISOStartDate,
            EndDate = nomination.ISOEndDate,
            TriggerExpiration = nomination.TriggerExprDateTimeUtc,
            ResponseExpiration = nomination.ResponseExprDateTimeUtc,
            RequestDateTimeUtc = nomination.CreatedTimeStampUtc,
            NominationVolume = nomination.NominationVolume,
            NominationPrice = nomination.NominationPrice,
            NominationPriceNinjaCode = internalContext.CoreRepo.Flags.FirstOrDefault(x => x.Value == (int)nomination.PriceTypeId)?.NinjaCode ?? string.Empty,
            Assignee = nomination.Assignee != null ? nomination.Assignee.Name : string.Empty,
            AssignedTrader = nomination.AssignedTrader != null ? nomination.AssignedTrader.Name : string.Empty,
            ChildNominations = childNominations,
            NominationOffers = nomination.NominationOffers.OrderByDescending(x => x.NominationOfferId).Select(x => x.ToDto()),
            Forced = nomination.ForcedNomination?.GetDescription(),
            NominationHistory = nominationHistory,
            Comment = nomination.Comment
        };
        return data;
    }
#endif

    private async Task<List<Model.Interface.ProgressivePurchasing.ChildNominationDto>> GetChildNominationsAsync(int nominationId)
    {
        // Loads every contract nomination so the link walk can run in memory. The cost grows with
        // the size of the table, not with the size of the chain.
        var contractNominations = await internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.PurchaseContractPeriod).ThenInclude(x => x.PurchaseContract)
            .AsNoTracking()
            .ToListAsync();

        var lstChild1 = GetRelatedNominations(contractNominations, nominationId, true);
        var lstChild2 = GetRelatedNominations(contractNominations, nominationId, false);
        // The two directions are concatenated, and the starting nomination is filtered out. A
        // nomination reachable both ways would appear twice.
        var lst = lstChild1.Concat(lstChild2).Where(x => x.ContractNominationId != nominationId)
            .Select(x => new Model.Interface.ProgressivePurchasing.ChildNominationDto()
            {
                SubmittedTimeUtc = x.CreatedTimeStampUtc, Status = x.NominationStatusId.GetDescription(), 
                AgreementNumber = x.PurchaseContractPeriod.PurchaseContract.ContractNumber,
                NominationNumber = x.NominationNumber, NominationVolume = x.NominationVolume == null ? (int?)null : (int)x.NominationVolume.Value,
                NominationPrice = x.NominationPrice, Forced = x.ForcedNomination
            }).ToList();
        return lst;
    }

    // Written for the first nomination model (offer relations, requestor, jurisdiction), not built: offers are created by AddNewOfferAsync (.NewOffers), updated and deleted in .OfferUpdateAndDelete.
#if FIRST_NOMINATION_MODEL
    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> CreateNominationOfferAsync(List<Model.Interface.ProgressivePurchasing.NominationOfferItemDto> offerItems)
    {
        // Every item is attached to the nomination of the first item, even if later items carry a
        // different ContractNominationId. An empty list throws from First.
        var contractNomination = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.NominationOffers)
            .First(o => o.ContractNominationId == offerItems.First().ContractNominationId);

        var nominationOffers = offerItems.Select(x => new Model.Entities.ProgressivePurchasing.NominationOffer
        {
            NominationOfferId = x.OfferId,
            ContractNominationId = x.ContractNominationId,
            ExtendResponseDateTime = x.ExtendResponseDateTime,
            NominationPrice = x.Price,
            NominationVolume = null,
            AssigneeId = x.AssigneeId,
            OffererRelationId = (ProgressivePurchasingRelationEnum)x.OffererRelationid,
            AssigneeRelationId = (ProgressivePurchasingRelationEnum)x.AssigneeRelationId,
            CreatorId = internalContext.EntityLogin.UserId,
            CreatedTimeStampUtc = DateTime.UtcNow
        });

        foreach (var newOffer in nominationOffers)
        {
            contractNomination.NominationOffers.Add(newOffer);

            internalContext.CoreRepo.Events.Add(AdditionalEventLog(newOffer.ContractNominationId, "Counter Offer has been submitted"));
        }
        // The notification starts before the new offers are saved. Status 0 and a forced value of
        // false are passed here, unlike the accept and assign paths.
        await asyncService.StartNominationNotificationProcessAsync(contractNomination.ContractNominationId, 0, false);
        await internalContext.CoreRepo.SaveChangesAsync();

        return await DataAsync();
    }

    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> UpdateNominationOfferItemAsync(Model.Interface.ProgressivePurchasing.NominationOfferItemDto item)
    {
        var nominationOffer = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.NominationOffers)
            .First(o => o.ContractNominationId == item.ContractNominationId)
            .NominationOffers.First(o => o.NominationOfferId == item.OfferId);

        nominationOffer.AssigneeId = item.AssigneeId;
        nominationOffer.OffererRelationId = (ProgressivePurchasingRelationEnum)item.OffererRelationid;
        nominationOffer.AssigneeRelationId = (ProgressivePurchasingRelationEnum)item.AssigneeRelationId;
        nominationOffer.ExtendResponseDateTime = item.ExtendResponseDateTime;
        
        internalContext.CoreRepo.Events.Add(AdditionalEventLog(item.ContractNominationId, "Counter Offer has been updated"));
        
        await internalContext.CoreRepo.SaveChangesAsync();

        return await DataAsync();
    }

    public async Task<bool> DeleteNominationOfferAsync(int id)
    {
        // First throws when no nomination holds the offer id, so the null check below never sees a
        // missing offer.
        var nominationOffer = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.NominationOffers).ThenInclude(x => x.OffererRelation)
            .Include(x => x.NominationOffers).ThenInclude(x => x.Creator)
            .Include(x => x.NominationOffers).ThenInclude(x => x.AssigneeRelation)
            .First(o => o.NominationOffers.Any(f => f.NominationOfferId == id))
            .NominationOffers.First(o => o.NominationOfferId == id);

        // Admins can always delete. A requestor or trader offer can be deleted only when it is the
        // nomination's only offer. An offer assigned for approval can always be deleted.
        var confirm = IsAbleToDelete(nominationOffer);

        if (confirm)
        {
            if (nominationOffer != null)
            {
                // This is a soft delete: the row stays, marked Deleted, with who changed it and
                // when.
                nominationOffer.Deleted = true;
                nominationOffer.ModifiedUserId = internalContext.EntityLogin.UserId;
                nominationOffer.ModifiedTimestampUtc = DateTime.UtcNow;
            }

            internalContext.CoreRepo.Events.Add(AdditionalEventLog(nominationOffer.ContractNominationId, "Counter Offer has been deleted"));
            await internalContext.CoreRepo.SaveChangesAsync();
        }

        return confirm;
    }
#endif

    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> UpdateNominationOfferAsync(List<Model.Interface.ProgressivePurchasing.NominationOfferItemDto> offerItems)
    {
        var (contractNominationId, nominationOffers) = await ValidateOfferInputFormOrThrow(offerItems);

        // A change of assignee is detected only from the first item and the first matched offer,
        // and only when the request names an assignee. Clearing the assignee to null is never
        // counted as a change.
        var assignedUserChange = offerItems.First().AssigneeId != null && nominationOffers.First().AssigneeId != offerItems.First().AssigneeId;

        foreach (var nominationOffer in nominationOffers)
        {
            var newOffer = offerItems.First(o => o.OfferId == nominationOffer.OfferId);

            nominationOffer.ExtendResponseDateTime = newOffer.ExtendResponseDateTime;
            nominationOffer.AssigneeId = newOffer.AssigneeId;
        }

        // The event and the notification start before SaveChangesAsync. The notification therefore
        // begins while the status change and the new assignee are still unsaved.
        if (assignedUserChange)
        {
            internalContext.CoreRepo.Events.Add(AdditionalEventLog(contractNominationId, "Counter Offer has been assigned"));
            await asyncService.StartNominationNotificationProcessAsync(contractNominationId, 0, false);
        }

        await internalContext.CoreRepo.SaveChangesAsync();

        return await DataAsync();

    }

    /// <summary>
    /// Every offer event is logged as an Update with the Modified name, under the NominationOffer
    /// entity, with the nomination id as ObjectTypeId. This is the shape that
    /// GetNominationHistoryAsync filters on.
    /// </summary>
    private Model.Entities.EventLog AdditionalEventLog(int nominationId, string message) => new Model.Entities.EventLog
    {
        ReferenceId = Guid.NewGuid(),
        EventLogTypeId = Model.Enums.EventLogTypeEnum.Audit,
        EventName = EntityState.Modified.ToString(),
        Entity = "NominationOffer",
        LoginUser = internalContext.EntityLogin.Email,
        ObjectTypeId = nominationId,
        TimeStamp = DateTime.UtcNow,
        Message = message,
        Level = "Information",
        Application = "BraroLio.Portal"
    };

    private async Task<List<Model.Interface.ProgressivePurchasing.HistoryDto?>> GetNominationHistoryAsync(int nominationtId)
    {
        // Offer events share ObjectTypeId with nomination events. AdditionalEventLog stores the
        // nomination id there, so both kinds turn up in this one history.
        var histories = await internalContext.CoreRepo.Events.Items.AsNoTracking()
        .Where(x => (x.Entity == "ContractNomination" || x.Entity == "NominationOffer") && x.ObjectTypeId == nominationtId && x.EventLogTypeId == Model.Enums.EventLogTypeEnum.Audit)
        .OrderByDescending(x => x.TimeStamp).ToListAsync();

        if (histories.Count == 0) { return new List<Model.Interface.ProgressivePurchasing.HistoryDto?>(); }

        var ls = histories.Select(item =>
        {
            // A null payload becomes an empty change list, so a Modified event without a payload
            // yields no message.
            var values = item.Payload?.FromJson<List<Model.Interface.ProgressivePurchasing.ValueChanged>>() ?? new List<Model.Interface.ProgressivePurchasing.ValueChanged>();
            var history = new Model.Interface.ProgressivePurchasing.HistoryDto
            {
                TimeUtc = item.TimeStamp,
                User = item.LoginUser ?? string.Empty,
                Type = item.EventName ?? string.Empty,
                Messsage = item.Entity == "NominationOffer" ? (item.Message ?? string.Empty) : GetMessageForEvent(item.EventName, values)
            };
            return history;
        }).Where(x => !string.IsNullOrEmpty(x.Messsage)).ToList();
        return ls;
    }

    private string GetMessageForEvent(string eventName, List<Model.Interface.ProgressivePurchasing.ValueChanged> values)
    {
        // Drops only the change rows where NominationLockedStatusId became SoftLocked, so soft
        // locks never show up in the readable history. All other lock changes stay.
        static List<Model.Interface.ProgressivePurchasing.ValueChanged> FilterValues(List<Model.Interface.ProgressivePurchasing.ValueChanged> values)
            => values.Where(x => !x.PropertyName.Eq("NominationLockedStatusId") || !x.CurrentValue.Eq("SoftLocked")).ToList();

        if (eventName == EntityState.Added.ToString())
        {
            return "Nomination Created";
        }
        else if (eventName == EntityState.Modified.ToString())
        {
            values = FilterValues(values);

            var allMessages = values.Where(x => Model.Models.ProgressivePurchasing.ContractNomination.FriendlyUserHistory.PropertyMap.ContainsKey(x.PropertyName)).Select(x => Model.Models.ProgressivePurchasing.ContractNomination.FriendlyUserHistory.PropertyMap[x.PropertyName]);
            if (!allMessages.Any()) { return string.Empty; }
            // Example: two mapped properties give "A, B are updated", and one gives "A is
            // updated". If no property maps, the result is an empty string and the entry is
            // removed from the history.
            return string.Join(", ", allMessages) + " " + (allMessages.Count() > 1 ? "are" : "is") + " updated";
        }
        return string.Empty;
    }

    // Written for the first nomination model (offer relations, requestor, jurisdiction), not built: the trader is assigned by UpdateAssigneeAsync and offers accepted by UpdateNominationOfferPricesAsync (.AcceptAndAssign), checked by ValidateOfferInputFormOrThrow (.OfferValidation).
#if FIRST_NOMINATION_MODEL
    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> AssignTraderAsync(Model.Interface.ProgressivePurchasing.AssignTraderRequestDto dto)
    {
        var contractNomination = internalContext.CoreRepo.ContractNominations.Items
            .First(o => o.NominationNumber == dto.NominationNumber);

        contractNomination.AssignedTraderUserId = dto.TraderId;
        await internalContext.CoreRepo.SaveChangesAsync();

        // Reloaded after the save so the notification gets the current forced flag, given as its
        // description text "Forced".
        var data = await DataAsync();
        await asyncService.StartNominationNotificationProcessAsync(contractNomination.ContractNominationId,
            (int)contractNomination.NominationStatusId, data.Forced == "Forced");

        return data;
    }

    public async Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> AcceptNominationOfferAsync(List<Model.Interface.ProgressivePurchasing.NominationOfferItemDto> offerItems)
    {
        (var contractNominationId, var offers) = await ValidateOfferItemsAsync(offerItems);

        foreach (var nominationOffer in offers)
        {
            var offerItem = offerItems.First(o => o.OfferId == nominationOffer.OfferId);
            nominationOffer.NominationPrice = offerItem.Price;
        }

        var contractNomination = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.NominationOffers)
            .First(o => o.ContractNominationId == contractNominationId);

        // The nomination takes its price and volume from the offer whose id is first in the
        // request, not from every offer in the list. The loop above has already written that
        // offer's price onto the tracked entity, so the accepted price is the one sent in the
        // request.
        var offer = contractNomination.NominationOffers.First(x => x.NominationOfferId == offerItems.First().OfferId);

        contractNomination.NominationPrice = offer.NominationPrice;
        contractNomination.NominationVolume = offer.NominationVolume;
        // When the nomination is Buy, BoughtOrSold is always Buy. For PostedSale the sign of the
        // offer volume decides: a positive volume means Sell and a negative one means Buy. A zero
        // or null volume, or any other type, keeps the current value.
        contractNomination.BoughtOrSold = contractNomination.NominationTypeId == ProgressivePurchasingNominationTypeEnum.Buy ? BuyOrSellEnum.Buy : contractNomination.NominationTypeId ==
            ProgressivePurchasingNominationTypeEnum.PostedSale && offer.NominationVolume > 0 ? BuyOrSellEnum.Sell :
            contractNomination.NominationTypeId == ProgressivePurchasingNominationTypeEnum.PostedSale && offer.NominationVolume < 0 ? BuyOrSellEnum.Buy : contractNomination.BoughtOrSold;
        contractNomination.NominationStatusLockedTimestampUtc = DateTime.UtcNow;
        contractNomination.NominationStatusId = ProgressivePurchasingNominationStatusEnum.Trader_Hard_Lock;
        contractNomination.NominationLockedStatusId = ProgressivePurchasingNominationLockedStatusEnum.HardLocked;
        contractNomination.NominationRespondedStatusId = null;

        await internalContext.CoreRepo.SaveChangesAsync();

        // Reloaded after the save so the notification receives the forced description of the
        // updated record.
        var data = await DataAsync();

        await asyncService.StartNominationNotificationProcessAsync(contractNomination.ContractNominationId,
            (int)contractNomination.NominationStatusId, data.Forced == "Forced");

        return data;
    }

    async Task<(int, List<Model.Entities.ProgressivePurchasing.NominationOffer>)> ValidateOfferItemsAsync(List<Model.Interface.ProgressivePurchasing.NominationOfferItemDto> offerItems)
    {
        var contractNomination = internalContext.CoreRepo.ContractNominations.Items
            .Include(x => x.NominationOffers).ThenInclude(x => x.AssigneeRelation)
            .Include(x => x.NominationOffers).ThenInclude(x => x.OffererRelation)
            .Include(x => x.NominationOffers).ThenInclude(x => x.Assignee).ThenInclude(x => x.Memberships).ThenInclude(x => x.Group)
            .Include(x => x.Assignee).ThenInclude(x => x.Memberships).ThenInclude(x => x.Group)
            .Include(x => x.NominationType)
            .Include(x => x.PurchaseContractPeriod).ThenInclude(x => x.PurchaseContract).ThenInclude(x => x.MarketingOrg)
            .First(o => o.ContractNominationId == offerItems.First().ContractNominationId);

        var nominationOffers = contractNomination.NominationOffers
            .Where(o => offerItems.Select(x => x.OfferId).Contains(o.NominationOfferId))
            .ToList();

        // This fails when any requested id is not an offer on this nomination. Duplicate ids in
        // the request also fail, because the matched offers are distinct while offerItems still
        // counts the repeats.
        if (nominationOffers.Count != offerItems.Count)
        {
            throw new InvalidOperationException("Invalid Offers");
        }

        // This recalculates the nomination status on the tracked entity before the offers are
        // returned. The new status is only saved by the caller's SaveChangesAsync. The offerer
        // relation of the first item decides the outcome for the whole batch.
        if (contractNomination.NominationStatusId == ProgressivePurchasingNominationStatusEnum.Contract_In_Force)
        {
            // In Contract_In_Force the check runs on the offerer's own user id. It is the
            // requestor when OffererRelationid is Requestor, and the assigned trader otherwise.
            var relation = (ProgressivePurchasingRelationEnum)offerItems.First().OffererRelationid == ProgressivePurchasingRelationEnum.Requestor ? contractNomination.RequestorUserId : contractNomination.AssignedTraderUserId;
            if (relation != null && hasAssignee(relation.Value))
            {
                contractNomination.NominationStatusId = ProgressivePurchasingNominationStatusEnum.WaitingFor_Trader;
            }
            else
            {
                contractNomination.NominationStatusId = ProgressivePurchasingNominationStatusEnum.WaitingFor_Ops;
            }
        }
        else
        {
            // Outside Contract_In_Force, the status is based on the party that did not make the
            // offer. Except is a set operation, so if requestor and trader are the same id the
            // result is empty. In that case All returns true and the status becomes
            // WaitingFor_Trader. A null counterpart id sends the status to WaitingFor_Ops.
            var relation = new[]
            {
                contractNomination.RequestorUserId, contractNomination.AssignedTraderUserId
            }.Except(new[]
            {
                (ProgressivePurchasingRelationEnum)offerItems.First().OffererRelationid == ProgressivePurchasingRelationEnum.Requestor ? contractNomination.RequestorUserId : contractNomination.AssignedTraderUserId
            });

            contractNomination.NominationStatusId = relation.All(x => x != null && hasAssignee(x.Value)) ? ProgressivePurchasingNominationStatusEnum.WaitingFor_Trader : ProgressivePurchasingNominationStatusEnum.WaitingFor_Ops;
        }
        

        return (offerItems.First().ContractNominationId, nominationOffers);
    }
#endif

    /// <summary>
    /// Walks the RelatedNominationId links recursively through the list given. When decendant is
    /// true it follows the link upward to the nomination this one points to. When false it collects
    /// the nominations that point at this one. A cycle in the links would recurse without end.
    /// SingleOrDefault throws if the id appears twice.
    /// </summary>
    public static List<Model.Entities.ProgressivePurchasing.ContractNomination> GetRelatedNominations(List<Model.Entities.ProgressivePurchasing.ContractNomination> allNominations, int contractNominationId, bool decendant)
    {
        var filteredRecords = new List<Model.Entities.ProgressivePurchasing.ContractNomination>();
        var item = allNominations.SingleOrDefault(x => x.ContractNominationId == contractNominationId);
        if (item == null)
        {
            return filteredRecords;
        }

        // GetValueOrDefault(0) makes a null link compare as id 0, so unlinked nominations match
        // nothing unless some nomination really has id 0.
        var filterRecords = decendant ? allNominations.Where(x => x.ContractNominationId == item.RelatedNominationId.GetValueOrDefault(0)).ToList() : allNominations.Where(x => x.RelatedNominationId.GetValueOrDefault(0) == item.ContractNominationId).ToList();

        if (filterRecords.Count == 0)
        {
            return filteredRecords;
        }
        foreach (var filterRecord in filterRecords)
        {
            filteredRecords.Add(filterRecord);
            var childRecords = GetRelatedNominations(allNominations, filterRecord.ContractNominationId, decendant);
            filteredRecords.AddRange(childRecords);
        }

        return filteredRecords;
    }

    // The first nomination model's role and Company-group checks, used only by the members above that are not built.
#if FIRST_NOMINATION_MODEL
    bool IsAbleToDelete(Model.Entities.ProgressivePurchasing.NominationOffer? nominationOffer)
    {
        var userRoles = roleRepository.RoleMap.GetRolesbyUserId(internalContext.EntityLogin.UserId);
        if (userRoles.Any(x => x == RoleEnum.Super_Admin || x == RoleEnum.System_Admin))
        {
            return true;
        }
       
        if (nominationOffer?.OffererRelationId == ProgressivePurchasingRelationEnum.Requestor || nominationOffer?.OffererRelationId == ProgressivePurchasingRelationEnum.AssignedTrader)
        {
            var contractNomination = internalContext.CoreRepo.ContractNominations.Items
                .Include(x => x.NominationOffers)
                .First(o => o.ContractNominationId == nominationOffer.ContractNominationId);

            if (contractNomination.NominationOffers.Count == 1)
            {
                return true;
            }
        }

        if (nominationOffer?.AssigneeRelationId == ProgressivePurchasingRelationEnum.Approval)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the user belongs to any group of type Company.
    /// </summary>
    bool hasAssignee(int userId)
            => internalContext.CoreRepo.Groups.Items
               .Where(x => x.GroupTypeId == GroupTypeEnum.Company)
               .Any(x => x.Memberships.Any(x => x.UserId == userId));
#endif

    public Task<Model.Interface.ProgressivePurchasing.ContractNominationDataDto> UpdateAsync(Model.Interface.ProgressivePurchasing.ContractNominationUpdateDto item) => throw new NotImplementedException();
    public Task DeleteAsync() => throw new NotImplementedException();
}
}
