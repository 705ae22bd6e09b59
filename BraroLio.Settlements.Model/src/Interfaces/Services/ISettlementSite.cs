/*
 * Read-only site lookups by site and a case detail query; each site instance can also produce a
 * comparison for a given settlement case.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ISettlementSite : ISettlementReadOnlyEntity<ISettlementSiteInstance,
        SettlementSiteDataDto,
        SettlementSiteQueryDto,
        SettlementSiteItemDto>
    {
        ISettlementSiteInstance this[string Site, SettlementSiteDetailQueryDto casedDetailQuery] { get; }
    }

    public interface ISettlementSiteInstance : ISettlementReadOnlyInstance<SettlementSiteDataDto>
    {
        public Task<SettlementSiteComparisonDataDto> GetComparison(int settlementCase);
    }
}
