/*
 * Pages through contracts using the context passed to the primary constructor. Permissions are
 * checked, a null request is defaulted and validated, and optional filters are stacked on the
 * query. The total and then one ordered page are read, and only three contract fields reach the
 * caller.
 */
using BraroLio.Portal.Model.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

/// <summary>
/// Lists the settlement contracts a purchase contract period can be swapped against. Creating one
/// and the instance lookups are not offered here.
/// </summary>
public class SwapContractService(InternalContext internalContext) : ISwapContract
{
    public ISwapContractInstance this[string name] => throw new NotImplementedException();
    public ISwapContractInstance this[int id] => throw new NotImplementedException();

    public Task<ISwapContract.SwapContractDataDto> CreateAsync(ISwapContract.SwapContractUpdateDto item)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Filters by contract name, region and org code. The contracts carry no dates, so the
    /// purchase contract's start and end dates select nothing.
    /// </summary>
    public async Task<QueryResult<ISwapContract.SwapContractItemDto>> ListAsync(ISwapContract.SwapContractQueryDto? queryRequest)
    {
        internalContext.ValidatePermissions();
        queryRequest ??= new ISwapContract.SwapContractQueryDto();

        var vresult = await new ISwapContract.SwapContractQueryDtoValidator().ValidateAsync(queryRequest);
        if (!vresult.IsValid)
            throw new global::Common.Exceptions.AlsalioArgumentException(string.Join(Environment.NewLine, vresult.Errors.Select(n => n.ErrorMessage)));

        var result = new QueryResult<ISwapContract.SwapContractItemDto>(queryRequest);
        // The query is read without tracking, since this method only projects and returns the rows
        // and never changes them.
        var query = internalContext.CoreRepo.Contracts.Items.AsNoTracking();
        // Each filter is added only when its value is not null, empty or whitespace, and the
        // filters combine with AND. The name matches as a substring, so "North" finds both "North
        // Yard" and "Far North", while region and org code must match exactly.
        if (!string.IsNullOrWhiteSpace(queryRequest.ContractName))
            query = query.Where(n => n.ContractName.Contains(queryRequest.ContractName));
        if (!string.IsNullOrWhiteSpace(queryRequest.Region))
            query = query.Where(n => n.Region == queryRequest.Region);
        if (!string.IsNullOrWhiteSpace(queryRequest.OrgCode))
            query = query.Where(n => n.OrgCode == queryRequest.OrgCode);

        // The count is taken on the filtered but unpaged query, so the total covers every match
        // and not just this page.
        result.TotalCount = await query.CountAsync();
        // Sorting by name before Skip and Take gives the pages a defined order, and the projection
        // then reads only id, org code and name.
        result.Items = await query.OrderBy(n => n.ContractName)
            .Skip(result.Skip())
            .Take(result.Take())
            .Select(n => new ISwapContract.SwapContractItemDto
            {
                ContractId = n.ContractId,
                OrgCode = n.OrgCode,
                ContractName = n.ContractName
            }).ToListAsync();
        return result;
    }

    /// <summary>
    /// Equivalent to calling ListAsync with a newly built default request.
    /// </summary>
    public async Task<QueryResult<ISwapContract.SwapContractItemDto>> ListAsync()
    {
        return await ListAsync(new ISwapContract.SwapContractQueryDto());
    }

    /// <summary>
    /// The metadata carries only the entity name.
    /// </summary>
    public MetaData Info()
    {
        return new MetaData()
        {
            EntityName = "SwapContract",
        };
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ISwapContract.SwapContractQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ISwapContract.SwapContractQueryDto query, string? format) => throw new NotImplementedException();
}
