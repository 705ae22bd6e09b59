/*
 * Gives access to purchase contract period records by handing out a separate instance service for
 * one record, chosen by id or by name. Every instance is built from the one InternalContext this
 * service keeps.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    /// <summary>
    /// 采购工程执行单列表
    /// </summary>
    public partial class PurchaseContractPeriodService : IPurchaseContractPeriod
    {
        /// <summary>
        /// The context is kept whole rather than unpacked into fields, because each indexer access
        /// passes it on to the instance it builds.
        /// </summary>
        private readonly InternalContext _internalContext;

        public PurchaseContractPeriodService(InternalContext internalContext)
        {
            _internalContext = internalContext;
        }
        /// <summary>
        /// Each access builds a new instance bound to this id and the shared context; nothing is
        /// cached between lookups.
        /// </summary>
        public IPurchaseContractPeriodInstance this[int id] => new PurchaseContractPeriodInstanceService(id, _internalContext);
        /// <summary>
        /// As with the id indexer, each access by name builds a new instance, and resolving the
        /// name to a record is left to that instance.
        /// </summary>
        public IPurchaseContractPeriodInstance this[string name] => new PurchaseContractPeriodInstanceService(name, _internalContext);
        public Task<PurchaseContractPeriodDataDto> CreateAsync(PurchaseContractPeriodUpdateDto item) => throw new NotImplementedException();
        public Task<QueryResult<PurchaseContractPeriodItemDto>> ListAsync() => throw new NotImplementedException();
        public Task<QueryResult<PurchaseContractPeriodItemDto>> ListAsync(PurchaseContractPeriodQueryDto queryRequest) => throw new NotImplementedException();
        /// <summary>
        /// Only the entity name is set here, so every other MetaData member keeps its default
        /// value.
        /// </summary>
        public MetaData Info() => new() { EntityName = "PurchaseContractPeriod" };
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PurchaseContractPeriodQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PurchaseContractPeriodQueryDto query, string? format) => throw new NotImplementedException();
    }
}
