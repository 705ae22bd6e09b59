/*
 * Declares a disposable source of meter data: a site list, reads for an account id, and MeterData
 * for a date range, with or without a site argument.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    /// <summary>
    /// Meter Data Provider for Market Transactions
    /// </summary>
    public interface IMeterDataProvider : IDisposable
    {
        List<string> GetSites();

        /// <summary>
        /// Only this overload is asynchronous and keyed by an integer account id.
        /// </summary>
        Task<IEnumerable<MeterRead>> GetMeterData(int accountId, DateTime from, DateTime to);

        MeterData GetMeterData(string site, DateTime fromdate, DateTime todate);

        MeterData GetMeterData(DateTime fromdate, DateTime todate);
    }
}
