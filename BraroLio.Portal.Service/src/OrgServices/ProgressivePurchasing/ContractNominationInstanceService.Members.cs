/*
 * Reads one contract nomination, found by the instance's nomination number, into a
 * ContractNominationDataDto with its contract, product, creator, child nominations, history and
 * live offers. The main query loads every navigation the mapping reads and does not track them, so
 * the result is a read-only snapshot and nothing here writes back. The four offer and assignee
 * members only forward to methods of the other pieces and return what those methods return.
 * IsTraderMember answers one membership question with a query on the trader groups.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

/// <summary>
/// The members the main file has only for the first nomination model: the nomination's data on this
/// model, and the interface members over the methods of the other pieces (AcceptAndAssign, NewOffers, OfferUpdateAndDelete).
/// </summary>
public partial class ContractNominationInstanceService
{
    /// <summary>
    /// Throws AlsalioNotFoundException when no nomination has the number. Child nominations and
    /// history come from two further awaited lookups on the nomination's id, which run one after
    /// the other after the main query.
    /// </summary>
    public async Task<ContractNominationDataDto> DataAsync()
    {
        // Each Include chain loads a path the mapping below reads. The three Assignee chains load
        // the assignee's login, org and customers for the UserItemDto conversion of each offer's
        // assignee. The group, product, period and agreement names use ?., so a missing contract
        // or product period gives null names.
        var n = await internalContext.CoreRepo.ContractNominations.Items.AsNoTracking()
                    .Include(x => x.PurchaseContractPeriod!).ThenInclude(x => x.PurchaseContract!).ThenInclude(x => x.PurchaseGroup)
                    .Include(x => x.PurchaseContractPeriod!).ThenInclude(x => x.ProductPeriod).ThenInclude(x => x.Product)
                    .Include(x => x.CreatedByLogin)
                    .Include(x => x.NominationOffer).ThenInclude(o => o.Assignee!).ThenInclude(u => u.Login)
                    .Include(x => x.NominationOffer).ThenInclude(o => o.Assignee!).ThenInclude(u => u.Org)
                    .Include(x => x.NominationOffer).ThenInclude(o => o.Assignee!).ThenInclude(u => u.UserCustomers)
                    .FirstOrDefaultAsync(x => x.NominationNumber == nominationNumber)
                ?? throw new AlsalioNotFoundException($"Not found nomination number: {nominationNumber}");

        // Offers marked IsDeleted are left out, and the rest are listed by OfferId. Accepted works
        // as a three-way value. An offer with status Accepted gives true. An offer with another
        // status but an AcceptedUtc gives false. An offer with no AcceptedUtc gives null.
        return new ContractNominationDataDto
        {
            ContractNominationId = n.ContractNominationId,
            PurchaseContractPeriodId = n.PurchaseContractPeriodId,
            NominationDateUtc = n.NominationDate,
            NominationStatusId = n.NominationStatusId,
            NominationLockedStatusId = n.NominationLockedStatusId,
            Source = n.Source,
            ForcedNomination = n.ForcedNomination,
            NominationVolume = (int?)n.NominationVolume,
            VolumePercentage = n.VolumePercentage,
            NominationPrice = n.NominationPrice,
            VoluntaryVolume = (int?)n.VoluntaryVolume,
            VoluntaryPrice = n.VoluntaryPrice,
            RevisedNominationVolume = (int)n.RevisedNominationVolume,
            RevisedNominationPrice = n.RevisedNominationPrice,
            PurchasedVolume = (int?)n.PurchasedVolume,
            PurchasedPrice = n.PurchasedPrice,
            ExpiryDateTimeUtc = n.ExpiryDateTime,
            Note = n.Note,
            NoteUpdatedBy = n.NoteUpdatedBy,
            NoteUpdatedOn = n.NoteUpdatedOn,
            RejectedReason = n.RejectedReason,
            RelatedNominationId = n.RelatedNominationId,
            RelationshipReason = n.RelationshipReason,
            CustomerLoginId = n.CustomerLoginId,
            TraderLoginId = n.TraderLoginId,
            NominationNumber = n.NominationNumber,
            GroupName = n.PurchaseContractPeriod?.PurchaseContract?.PurchaseGroup?.PurchaseGroupName,
            ProductName = n.PurchaseContractPeriod?.ProductPeriod?.Product?.ProductName,
            PeriodCode = n.PurchaseContractPeriod?.ProductPeriod?.PeriodCode,
            AgreementNumber = n.PurchaseContractPeriod?.PurchaseContract?.ContractNumber,
            SubmittedTimeUtc = n.CreatedTimeStampUtc,
            SubmittedId = n.CreatedBy,
            SubmittedBy = n.CreatedByLogin?.Name,
            NominationStatusName = n.NominationStatusId.GetDescription(),
            AssigneeId = n.AssigneeId,
            ChildNominations = await GetChildNominationsAsync(n.ContractNominationId),
            Histories = (await GetNominationHistoryAsync(n.ContractNominationId))!,
            // An offer answered by UpdateNominationOfferPricesAsync carries AcceptedUtc; only an
            // Accepted status counts as accepted.
            NominationOfferItems = n.NominationOffer.Where(o => !o.IsDeleted).OrderBy(o => o.OfferId).Select(o => new NominationOfferItemDto
            {
                OfferId = o.OfferId,
                AcceptedVolume = o.AcceptedVolume,
                AcceptedPrice = o.AcceptedPrice,
                OfferVolume = o.OfferVolume,
                OfferPrice = o.OfferPrice,
                CreatedUtc = o.CreatedUtc,
                CreatedName = o.CreatedName ?? string.Empty,
                Accepted = o.StatusId == NominationStatusEnum.Accepted ? true : o.AcceptedUtc.HasValue ? false : null,
                AcceptedUtc = o.AcceptedUtc,
                AcceptedName = o.AcceptedName ?? string.Empty,
                AssigneeId = o.AssigneeId,
                Assignee = o.Assignee == null ? null : (UserItemDto)o.Assignee,
                ExtendResponseDateTime = o.ExtendResponseDateTime
            }).ToList()
        };
    }

    /// <summary>
    /// Assigning a trader goes unchanged to UpdateAssigneeAsync.
    /// </summary>
    public Task<ContractNominationDataDto> AssignTraderAsync(AssignTraderRequestDto dto) => UpdateAssigneeAsync(dto);

    /// <summary>
    /// Creating offers passes the whole list to AddNewOfferAsync.
    /// </summary>
    public Task<ContractNominationDataDto> CreateNominationOfferAsync(List<NominationOfferItemDto> offerItems) => AddNewOfferAsync(offerItems);

    /// <summary>
    /// Updating one offer item goes to CounterOfferUpdatePartialAcceptanceAsync.
    /// </summary>
    public Task<ContractNominationDataDto> UpdateNominationOfferItemAsync(NominationOfferItemDto item) => CounterOfferUpdatePartialAcceptanceAsync(item);

    /// <summary>
    /// Accepting offers passes the list to UpdateNominationOfferPricesAsync.
    /// </summary>
    public Task<ContractNominationDataDto> AcceptNominationOfferAsync(List<NominationOfferItemDto> offerItems) => UpdateNominationOfferPricesAsync(offerItems);

    /// <summary>
    /// True when the user belongs to a PP trader group.
    /// </summary>
    bool IsTraderMember(int userId)
        => internalContext.CoreRepo.Groups.Items
            .Where(x => x.GroupTypeId == GroupTypeEnum.PpTrader)
            .Any(x => x.Memberships.Any(m => m.UserId == userId));
}
