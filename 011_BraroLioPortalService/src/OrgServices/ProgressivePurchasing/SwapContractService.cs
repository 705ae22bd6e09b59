using BraroLio.Portal.Model.Interface;
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

/// <summary>
/// Every member throws NotImplementedException, so any caller reaching this service through
/// ISwapContract fails at runtime, including Info.
/// </summary>
public class SwapContractService : ISwapContract
{
    public ISwapContractInstance this[string name] => throw new NotImplementedException();
    public ISwapContractInstance this[int id] => throw new NotImplementedException();

    /// <summary>
    /// Takes the update shape as its input and returns the data shape, both nested in
    /// ISwapContract.
    /// </summary>
    public Task<ISwapContract.SwapContractDataDto> CreateAsync(ISwapContract.SwapContractUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<ISwapContract.SwapContractItemDto>> ListAsync(ISwapContract.SwapContractQueryDto? queryRequest)
    {
        throw new NotImplementedException();
    }

    public Task<QueryResult<ISwapContract.SwapContractItemDto>> ListAsync()
    {
        throw new NotImplementedException();
    }

    public MetaData Info()
    {
        throw new NotImplementedException();
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ISwapContract.SwapContractQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(ISwapContract.SwapContractQueryDto query, string? format) => throw new NotImplementedException();
}
