/*
 * Declares external site access: a queryable site list with an optional restrictedKeys argument,
 * per-site day records and interval or basic meter reads over a date range, and TOU lookups by
 * account number. Site instances are indexed by name.
 */
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface
{
    public interface IExternalSite : IExternalOrgEntity
    {
        Task<QueryResult<SiteItemDto>> ListAsync(SiteQueryDto queryRequest, IEnumerable<string>? restrictedKeys = null);

        Task<List<CisDayRecordDto>> GetCisDayRecordsAsync(string siteCode, DateTime fromDate, DateTime toDate);
        Task<List<CisMeterDataRecordDto>> GetIntervalReadMeterDataAsync(string siteCode, DateTime fromDate, DateTime toDate);
        Task<List<TouLookupDto>> GetTouLookupAsync(string accountNumber, DateTime fromDate, DateTime toDate);
        Task<List<CisMeterDataRecordDto>> GetBasicReadMeterDataAsync(string siteCode, DateTime fromDate, DateTime toDate);

        IExternalSiteInstance this[string name] { get; }
    }
}
