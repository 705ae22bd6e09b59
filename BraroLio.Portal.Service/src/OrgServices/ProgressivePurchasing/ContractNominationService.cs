/*
 * Creates, lists and expires progressive-purchasing contract nominations for the current
 * organisation, using the shared repository in the internal context. CreateAsync validates a
 * request against its purchase contract period, saves the nomination, marks any related nomination
 * as substituted, and then starts notification for pending ones. ListAsync and ApplyFilter build a
 * paged, organisation-scoped query. ExpiringNominationsAsync moves open nominations past their
 * contract's daily response time to Expired. Status changes go through one status update service
 * that is shared with every instance object the string indexer returns.
 */
using Common.Exceptions;
using SendGrid.Helpers.Mail;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class ContractNominationService(InternalContext internalContext) : IContractNomination
{
    private readonly InternalContext _internalContext = internalContext;

    /// <summary>
    /// Built once per service from the same context, so CreateAsync, UpdateNominationStatusAsync
    /// and every instance handed out by the string indexer use this same status updater.
    /// </summary>
    private readonly IContractNominationStatusUpdateService _statusUpdateService =
        new ContractNominationStatusUpdateService(internalContext);

    /// <summary>
    /// Each access builds a new instance service for the given nomination number, so nothing is
    /// cached between calls; CreateAsync uses this to return the saved nomination's data.
    /// </summary>
    public IContractNominationInstance this[string name] =>
        new ContractNominationInstanceService(_internalContext, name, _statusUpdateService,
            _internalContext.AsyncService);

    public IContractNominationInstance this[int id] => throw new NotImplementedException();

    public async Task<ContractNominationDataDto> CreateAsync(ContractNominationCreateDto item)
    {
        // Validation runs before any database work, so a malformed request fails with a
        // bad-request error without touching the repository.
        var validationResult = await new ContractNominationCreateDtoValidator().ValidateAsync(item);
        if (!validationResult.IsValid)
            throw new AlsalioBadRequestException(validationResult.GetErrorMessage());

        // The period lookup is limited to contracts of the current organisation, so a period id
        // from another organisation is reported as not found.
        var param = await _internalContext.CoreRepo.PurchaseContractPeriods.Items
            .Where(n => n.PurchaseContract.OrgId == _internalContext.EntityOrg.OrgId)
            .Select(n =>
                new
                {
                    n.MaxVolumePerNomination,
                    n.MaxNominations,
                    n.PurchaseContractPeriodId,
                    n.PurchaseContract.VolumeIncrement,
                    n.ProductPeriod.ProductPeriodId
                }).FirstOrDefaultAsync(n =>
                n.PurchaseContractPeriodId == item.PurchaseContractPeriodId);
        if (param == null)
            throw new AlsalioArgumentException("Purchase Contract Period not found");

        // EC product types skip the per-nomination volume, increment and count limits below; only
        // they may keep IsVoluntaryPurchaseRequired.
        var isECProduct = ProductTypeDtoHelper.IsECProductType(item.ProductType);

        if (!isECProduct)
        {
            // Validate against max volume
            if (item.NominationVolume > param.MaxVolumePerNomination)
            {
                throw new AlsalioArgumentException($"Request volume is larger than maximum allowable volume per nomination. Your maximum allowable volume is {param.MaxVolumePerNomination}.");
            }

            // Validate against the volume increment
            var increment = item.NominationVolume % param.VolumeIncrement;
            if (increment != 0)
            {
                throw new AlsalioArgumentException("Volume you have entered is not in the increment as agreed in the contract.");
            }
        }

        var productPeriodService =
            new PpProductPeriodInstanceService(_internalContext, param.ProductPeriodId);

        // The count covers every nomination on the period, whatever its status. With
        // MaxNominations of 3 and three existing rows, a fourth is refused.
        var currentNominationCount = await _internalContext.CoreRepo.ContractNominations.Items
            .Where(n =>
                n.PurchaseContractPeriodId == item.PurchaseContractPeriodId)
            .CountAsync();

        if (!isECProduct)
        {
            if (currentNominationCount >= param.MaxNominations)
                throw new AlsalioArgumentException(
                    "You have exceeded the number of nominations allocated to this product period");
        }

        int? nominationId = null;
        if (!string.IsNullOrEmpty(item.RelatedNominationNumber))
        {
            // The related nomination is found by number. When no row matches, the selected int
            // defaults to 0 rather than null.
            nominationId = await _internalContext.CoreRepo.ContractNominations.Items
                .Where(n => n.NominationNumber == item.RelatedNominationNumber)
                .Select(n => n.ContractNominationId).FirstOrDefaultAsync();
        }

        // A voluntary purchase flag sent for a non-EC product is dropped here.
        var isVoluntaryPurchaseRequired = isECProduct && item.IsVoluntaryPurchaseRequired;
        var i = new ContractNomination()
        {
            PurchaseContractPeriodId = item.PurchaseContractPeriodId,
            NominationNumber = Guid.NewGuid().ToString(),
            NominationDate = item.NominationDate,
            NominationStatusId = item.NominationStatusId,
            Source = item.Source,
            ForcedNomination = item.ForcedNomination,
            NominationVolume = item.NominationVolume,
            NominationPrice = item.NominationPrice,
            VoluntaryVolume = item.VoluntaryVolume,
            VoluntaryPrice = item.VoluntaryPrice,
            VolumePercentage = item.VolumePercentage,
            RevisedNominationVolume = item.RevisedNominationVolume,
            RevisedNominationPrice = item.RevisedNominationPrice,
            PurchasedVolume = item.PurchasedVolume,
            PurchasedPrice = item.PurchasedPrice,
            ExpiryDateTime = item.ExpiryDateTime,
            Note = item.Note,
            NoteUpdatedOn = item.NoteUpdatedOn,
            RejectedReason = item.RejectedReason,
            RelatedNominationId = nominationId,
            RelationshipReason = item.RelationshipReason,
            CustomerLoginId = item.CustomerLoginId,
            TraderLoginId = item.TraderLoginId,
            AssigneeId = item.AssigneeId,
            CreatedBy = _internalContext.EntityLogin.LoginId,
            CreatedTimeStampUtc = DateTime.UtcNow,
            IsVoluntaryPurchaseRequired = isVoluntaryPurchaseRequired
        };
        _internalContext.CoreRepo.ContractNominations.Add(i);
        // Saving first assigns ContractNominationId, which the notification process below needs,
        // and makes the new row exist before its predecessor is marked substituted.
        await _internalContext.CoreRepo.SaveChangesAsync();

        if (!string.IsNullOrEmpty(item.RelatedNominationNumber))
        {
            await UpdateNominationStatusAsync(new UpdateNominationStatusDto
            {
                NominationNumber = item.RelatedNominationNumber,
                NewStatus = NominationStatusEnum.Substituted
            });
        }

        // Only a nomination created as Pending starts the notification process; other initial
        // statuses are saved without it.
        if (i.NominationStatusId == NominationStatusEnum.Pending)
        {
            await _internalContext.AsyncService.StartNominationNotificationProcessAsync(i.ContractNominationId);
        }

        // The result is read back through an instance service, so the caller receives the stored
        // data rather than an echo of the request.
        return await this[i.NominationNumber].DataAsync();
    }

    public async Task ExpiringNominationsAsync(string orgCode, DateTime utcDate)
    {
        // Only these three statuses can expire; all other statuses are left alone.
        var expirableNominationStatuses = new List<NominationStatusEnum>
        {
            NominationStatusEnum.Pending,
            NominationStatusEnum.Forced,
            NominationStatusEnum.PartiallyPurchased
        };

        // The query filters by organisation code rather than by the current entity organisation,
        // and it loads the contract so that its response time is available after materialising.
        var nominations = _internalContext.CoreRepo.ContractNominations.Items.AsQueryable()
            .Include(n => n.CreatedByLogin)
            .Include(n => n.PurchaseContractPeriod)
                .ThenInclude(n => n.ProductPeriod)
            .Include(n => n.PurchaseContractPeriod)
                .ThenInclude(n => n.PurchaseContract)
                    .ThenInclude(p => p.Org)
            .Where(x => x.PurchaseContractPeriod.PurchaseContract.Org.OrgCode == orgCode)
            .Where(x => expirableNominationStatuses.Contains(x.NominationStatusId));

        var aestDate = utcDate.ConvertUtcToAest();
        var aestTimeZone = TimeZoneInfo.FindSystemTimeZoneById("AUS Eastern Standard Time");

        // Both time checks run in memory after ToListAsync. A nomination expires when it was
        // created, in AEST, before today's response time and that response time has already
        // passed. Example: with a 14:00 response time at 15:00 AEST, a nomination created at 13:30
        // today expires, one created at 14:30 does not, and at 10:00 none expire.
        var expiredNominations = (await nominations.ToListAsync())
            .Where(x => TimeZoneInfo.ConvertTime(x.CreatedTimeStampUtc, TimeZoneInfo.Utc, aestTimeZone) <
                        new DateTime(aestDate.ToDateOnly(), (x.PurchaseContractPeriod.PurchaseContract.ResponseTime ?? new TimeOnly())))
            .Where(x => new DateTime(aestDate.ToDateOnly(), (x.PurchaseContractPeriod.PurchaseContract.ResponseTime ?? new TimeOnly())) <=
                        aestDate)
            .ToList();

        var newNominationStatus = NominationStatusEnum.Expired;
        foreach (var item in expiredNominations)
        {
            item.NominationStatusId = newNominationStatus;
        }

        // All status changes are saved in one call after the loop.
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    private async Task SendNominationExpiredEmail(DateTime utcDate, ContractNomination item, string? orgCode, NominationStatusEnum expiredStatus)
    {
        // Builds the email from the organisation's email service, settings and template, then
        // sends it to the login that created the nomination, with the organisation's BCC and reply
        // addresses.
        var emailService = _internalContext.EmailServiceFactory.Create(orgCode);
        var orgSettings = _internalContext.Settings.Org[orgCode];
        var templateModel = ExpirableContractNominationItemDto.FromNomination(item, utcDate);
        var htmlText = _internalContext.TemplateService.ExpiredNominationHtml(orgCode, templateModel);
        var subject = $"Your Progressive Purchase Nomination {item.NominationNumber} is {expiredStatus.GetDescription()}";

        await emailService.SendEmail(orgSettings.FromEmail, new EmailAddress(item.CreatedByLogin.Email), subject, htmlText,
            bcc: orgSettings.BccAddress, replyAddress: orgSettings.ReplyAddress);
    }

    public Task<QueryResult<ContractNominationItemDto>> ListAsync()
    {
        // Runs the query overload with default filter and paging values.
        return ListAsync(new ContractNominationQueryDto());
    }

    public async Task<QueryResult<ContractNominationItemDto>> ListAsync(ContractNominationQueryDto queryRequest)
    {
        var closedNominationStatuses = new List<NominationStatusEnum>
        {
            NominationStatusEnum.Purchased,
            NominationStatusEnum.Completed,
            NominationStatusEnum.Rejected,
            NominationStatusEnum.Cancelled
        };

        // A null request is replaced by defaults, so paging and filters fall back to the values of
        // an empty query object.
        if (queryRequest == null) queryRequest = new ContractNominationQueryDto();

        // Results are read-only DTO projections, so they are not tracked. Identity resolution
        // still merges duplicate related entities within one query.
        var query = _internalContext.CoreRepo.ContractNominations.Items.AsQueryable().AsNoTrackingWithIdentityResolution();

        query = ApplyFilter(queryRequest, query);

        var result = new QueryResult<ContractNominationItemDto>(queryRequest);
        // The total is counted after filtering but before paging, so it reports all matching rows,
        // not the size of the page.
        result.TotalCount = await query.CountAsync();

        result.Items = await query
            .OrderByDescending(p => closedNominationStatuses.Contains(p.NominationStatusId) ? 1 : 2)
            .ThenByDescending(p => (p.ModifiedTimeStampUtc ?? p.CreatedTimeStampUtc))
                .ThenByDescending(p => p.ContractNominationId)
            .Skip(result.Skip())
            .Take(result.Take())
            .Select(n => new ContractNominationItemDto
            {
                ContractNominationId = n.ContractNominationId,
                NominationNumber = n.NominationNumber,
                PurchaseContractPeriodId = n.PurchaseContractPeriodId,
                PurchaseGroupName = n.PurchaseContractPeriod.PurchaseContract.PurchaseGroup.PurchaseGroupName,
                ProductPeriodCode = n.PurchaseContractPeriod.ProductPeriod.PeriodCode,
                NominationDate = n.NominationDate,
                NominationStatus = n.NominationStatusId,
                Source = n.Source,
                ForcedNomination = n.ForcedNomination,
                CounterOfferNomination = false,
                NominationVolume = n.NominationVolume,
                NominationPrice = n.NominationPrice,
                RevisedNominationVolume = n.RevisedNominationVolume,
                RevisedNominationPrice = n.RevisedNominationPrice,
                PurchasedVolume = n.PurchasedVolume,
                PurchasedPrice = n.PurchasedPrice,
                ExpiryDateTime = n.ExpiryDateTime,
                CreatedTimeStampUtc = n.CreatedTimeStampUtc,
                ModifiedTimeStampUtc = n.ModifiedTimeStampUtc
            }).ToListAsync();
        return result;
    }

    private IQueryable<ContractNomination> ApplyFilter(ContractNominationQueryDto queryRequest, IQueryable<ContractNomination> query)
    {
        // The includes are applied first and every later filter narrows this query. Callers pass
        // the base query and use the returned one.
        query = query
            .Include(p => p.PurchaseContractPeriod)
            .ThenInclude(p => p.PurchaseContract)
            .ThenInclude(p => p.PurchaseGroup);

        // Every listing is scoped to the current entity organisation before the optional filters.
        query = query
            .Where(n => n.PurchaseContractPeriod.PurchaseContract.OrgId ==
                        _internalContext.EntityOrg.OrgId);

        if (queryRequest != null)
        {
            if (queryRequest.CustomerId.HasValue)
            {
                // The customer filter applies only when no purchase group is given. When both are
                // supplied, only the narrower purchase group filter below is used.
                if (!queryRequest.PurchaseGroupId.HasValue)
                {
                    query = query.Where(p => p.PurchaseContractPeriod.PurchaseContract.PurchaseGroup.CustomerId == queryRequest.CustomerId.Value);
                }
            }
        }

        if (queryRequest.PurchaseGroupId.HasValue)
        {
            query = query.Where(p => p.PurchaseContractPeriod.PurchaseContract.PurchaseGroupId == queryRequest.PurchaseGroupId.Value);
        }

        if (queryRequest.ProductId.HasValue)
        {
            // Matches nominations whose contract includes the requested product among its
            // products.
            query = query.Where(p => p.PurchaseContractPeriod.PurchaseContract.Products.Select(x => x.ProductId).Contains(queryRequest.ProductId.Value));
        }

        if (queryRequest.NominationStatusId.HasValue)
        {
            query = query.Where(p => p.NominationStatusId == (NominationStatusEnum)queryRequest.NominationStatusId);
        }

        // The nomination number filter is a substring match, so a partial GUID finds every
        // nomination containing it.
        if (!string.IsNullOrWhiteSpace(queryRequest.NominationNumber))
            query = query.Where(x =>
                x.NominationNumber != null && x.NominationNumber.Contains(queryRequest.NominationNumber));

        return query;
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }

    public async Task UpdateNominationStatusAsync(UpdateNominationStatusDto updateNominationStatusDto)
    {
        // Delegates to the shared status updater, which CreateAsync also reaches through this
        // method when marking a substituted nomination.
        await _statusUpdateService.UpdateNominationStatusAsync(updateNominationStatusDto);
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ContractNominationQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ContractNominationQueryDto query, string? format) => throw new NotImplementedException();
}
