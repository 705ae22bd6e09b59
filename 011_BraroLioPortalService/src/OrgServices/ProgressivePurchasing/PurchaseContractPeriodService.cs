using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    /// <summary>
    /// 采购工程执行单列表
    /// </summary>
    public partial class PurchaseContractPeriodService : IPurchaseContractPeriod
    {
        public PurchaseContractPeriodService(InternalContext internalContext)
        {
            aop = internalContext;
        }
        /// <summary>
        /// Each access builds a new instance bound to this id and the shared context; nothing is
        /// cached between lookups.
        /// </summary>
        public IPurchaseContractPeriodInstance this[int id] => new PurchaseContractPeriodInstanceService(id, aop);
    }
}
