/*
 * Gives access to product periods through indexers that build an instance service around the
 * shared InternalContext, keyed by name or by id, and reports the entity's metadata.
 */
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;

public class PpProductPeriodService(InternalContext internalContext) : IPpProductPeriod
{
    /// <summary>
    /// A new instance object is built on every access and none is cached, so two lookups of the
    /// same name give separate objects that share one internalContext.
    /// </summary>
    public IPpProductPeriodInstance this[string name] => new PpProductPeriodInstanceService(internalContext, name);

    /// <summary>
    /// Same as the name indexer, but the instance is keyed by a numeric id.
    /// </summary>
    public IPpProductPeriodInstance this[int id] => new PpProductPeriodInstanceService(internalContext, id);

    public MetaData Info()
    {
        // A fresh MetaData is returned per call, so changing it does not affect later calls.
        return new MetaData { EntityName = "ProductPeriod" };
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PpProductPeriodQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PpProductPeriodQueryDto query, string? format) => throw new NotImplementedException();
    public Task<PpProductPeriodDataDto> CreateAsync(PpProductPeriodCreateDto item) => throw new NotImplementedException();
    public Task<QueryResult<PpProductPeriodItemDto>> ListAsync() => throw new NotImplementedException();
    public Task<QueryResult<PpProductPeriodItemDto>> ListAsync(PpProductPeriodQueryDto queryRequest) => throw new NotImplementedException();
}
