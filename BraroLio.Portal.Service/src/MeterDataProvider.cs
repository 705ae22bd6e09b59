/*
 * Serves meter readings for an account from the core repository, limited to a date-time range.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Model.Models.ExternalOrgs;
namespace BraroLio.Portal.Service
{
    public class MeterDataProvider : IMeterDataProvider, IDisposable
    {
        private readonly ICoreRepo _coreRepo;

        public MeterDataProvider(ICoreRepo coreRepo)
        {
            _coreRepo = coreRepo;
        }



        public MeterData GetMeterData(DateTime fromdate, DateTime todate)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both bounds are inclusive and are compared against ReadDate's full value. If `to` falls
        /// at midnight, reads later that same day are excluded. Results are materialized into a
        /// list before returning.
        /// </summary>
        public async Task<IEnumerable<MeterRead>> GetMeterData(int accountId, DateTime from, DateTime to)
        {
            return await _coreRepo.MeterReads.Items
                .Where(x => x.AccountId == accountId && x.ReadDate >= from && x.ReadDate <= to)
                .ToListAsync();
        }

        public Task<MarketConfig> GetMarketConfig(string siteReference, DateOnly from, DateOnly to)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Releases nothing, and the injected repository is not disposed here.
        /// </summary>
        public void Dispose()
        {
            
        }

        public List<string> GetSites()
        {
            throw new NotImplementedException();
        }

        public MeterData GetMeterData(string site, DateTime fromdate, DateTime todate)
        {
            throw new NotImplementedException();
        }
    }
}
