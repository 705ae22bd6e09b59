/*
 * Lists organization settings through a finder, restricting each query to the organization code
 * taken from the internal context at construction.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices
{
    /// <summary>
    /// 机构设置-配置
    /// </summary>
    public partial class OrgSettingService : IOrgSetting
    {
        private readonly OrgDbSettings.IOrgSettingFinder _orgSettingFinder;
        /// <summary>
        /// Fixed for the service's lifetime; every list query is scoped to it.
        /// </summary>
        private readonly string _orgCode;

        internal OrgSettingService(InternalContext internalContext)
        {
            _orgSettingFinder = internalContext.OrgSettingFinder;
            _orgCode = internalContext.EntityOrg.OrgCode;
        }

        public async Task<QueryResult<OrgSettingItemDto>> ListAsync(OrgSettingQueryDto queryRequest)
        {
            // A null request becomes a new empty query, so the finder still receives one.
            var queryRequestSub = queryRequest ?? new OrgSettingQueryDto();
            // Replaces any OrgCode the caller set, and changes the caller's own object when one
            // was passed.
            queryRequestSub.OrgCode = _orgCode;
            return await _orgSettingFinder.ListAsync(queryRequestSub);
        }
    }
}
