/*
 * Creates and lists purchase swaps, each pairing a purchase contract period with a swap contract,
 * and hands out per-id instance objects that share this service's internal context. Creation
 * checks permissions and validates the request. It then confirms that both the period and the
 * contract exist and that the pair is not already stored, before adding the swap, saving, and
 * returning its ids. Listing checks permissions, validates the request, counts the swaps of one
 * period and returns the requested page.
 */
using BraroLio.Portal.Model.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class PurchaseSwapService : IPurchaseSwap
{
    private InternalContext _internalContext;

    public PurchaseSwapService(InternalContext internalContext)
    {
        _internalContext = internalContext;
    }

    public IPurchaseSwapInstance this[string name] => throw new NotImplementedException();

    /// <summary>
    /// Builds a new instance on each call without reading the database, so an unknown id is
    /// reported only when the instance acts, as DeleteAsync does when it finds no row.
    /// </summary>
    public IPurchaseSwapInstance this[int id] => new PurchaseSwapInstanceService(_internalContext, id);


    public async Task<PurchaseSwapDataDto> CreateAsync(PurchaseSwapCreateDto item)
    {
        _internalContext.ValidatePermissions();

        var validator = new PurchaseSwapCreateDtoValidator();
        var validateResult = await validator.ValidateAsync(item);

        if (!validateResult.IsValid)
            throw new global::Common.Exceptions.AlsalioArgumentException(string.Join(Environment.NewLine, validateResult.Errors.Select(n => n.ErrorMessage)));

        // The existence checks run only after validation passes, in the order period, contract,
        // duplicate pair, so the first check that fails decides the message.
        if (!await _internalContext.CoreRepo.PurchaseContractPeriods.Items.AnyAsync(n => n.PurchaseContractPeriodId == item.PurchaseContractPeriodId))
            throw new global::Common.Exceptions.AlsalioArgumentException("Purchase contract period not found");

        if (!await _internalContext.CoreRepo.Contracts.Items.AnyAsync(n => n.ContractId == item.SwapContractId))
            throw new global::Common.Exceptions.AlsalioArgumentException("Swap contract not found");

        // Only one swap is allowed per period and contract pair: a second request for the same
        // pair is rejected, while the same contract under another period is accepted.
        if (await _internalContext.CoreRepo.PurchaseSwaps.Items.AnyAsync(n => n.PurchaseContractPeriodId == item.PurchaseContractPeriodId && n.SwapContractId == item.SwapContractId))
            throw new global::Common.Exceptions.AlsalioArgumentException("Purchase swap already exist");

        var entity = new Model.Entities.ProgressivePurchasing.PurchaseSwap()
        {
            PurchaseContractPeriodId = item.PurchaseContractPeriodId,
            SwapContractId = item.SwapContractId
        };

        _internalContext.CoreRepo.PurchaseSwaps.Add(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();

        // The swap id is read from the entity only after the save.
        return new PurchaseSwapDataDto()
        {
            PurchaseContractId = entity.PurchaseContractPeriodId,
            SwapContractId = entity.SwapContractId,
            PurchaseSwapId = entity.PurchaseSwapId
        };

    }

    public async Task<QueryResult<PurchaseSwapItemDto>> ListAsync(PurchaseSwapQueryDto? queryRequest)
    {
        _internalContext.ValidatePermissions();

        // A null request is replaced by a default one, which still goes through validation and the
        // period filter below.
        if (queryRequest == null)
            queryRequest = new PurchaseSwapQueryDto();

        //validate query request
        var validator = new PurchaseSwapQueryDtoValidator();
        var vresult = await validator.ValidateAsync(queryRequest);

        if (!vresult.IsValid)
            throw new global::Common.Exceptions.AlsalioArgumentException(string.Join(Environment.NewLine, vresult.Errors.Select(n => n.ErrorMessage)));

        var result = new QueryResult<PurchaseSwapItemDto>(queryRequest);

        // The period filter is applied to every request, so a default request matches only swaps
        // whose period id equals the DTO's default value. The contract name is read through the
        // swap's contract.
        var filteredQuery = _internalContext.CoreRepo.PurchaseSwaps.Items.Include(n => n.PurchaseContractPeriod)
            .Where(n => n.PurchaseContractPeriodId == queryRequest.PurchaseContractPeriodId)
            .Select(n => new PurchaseSwapItemDto()
            {
                PurchaseSwapId = n.PurchaseSwapId,
                ContractName = n.Contract.ContractName
            });

        // Items come from the paged query and TotalCount from the unpaged one, so with skip 20 and
        // take 10 over 25 rows, 5 items return with a total of 25.
        // The total is counted first: Skip reads it, and skips nothing while it is 0.
        result.TotalCount = await filteredQuery.CountAsync();
        var query = filteredQuery
            .Skip(result.Skip())
            .Take(result.Take());

        result.Items = await query.ToListAsync();
        return result;
    }

    /// <summary>
    /// Same as passing a default request, so the period filter uses the DTO's default period id.
    /// </summary>
    public async Task<QueryResult<PurchaseSwapItemDto>> ListAsync()
    {
        return await ListAsync(new PurchaseSwapQueryDto());
    }

    /// <summary>
    /// The metadata carries only the entity name.
    /// </summary>
    public MetaData Info()
    {
        return new MetaData()
        {
            EntityName = "PurchaseSwap",
        };
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseSwapQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseSwapQueryDto query, string? format) => throw new NotImplementedException();
}
