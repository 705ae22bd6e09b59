using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.ExternalOrgs;
using BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;
using BraroLio.MarketIntegration.Domain;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    /// <summary>
    /// Standing data and market configuration per site from an external database.
    /// </summary>
    public interface IMsatsConfigProvider : IDisposable
    {
        /// <summary>
        /// Get the list of standing data meters for a particular site (ExternalDB)
        /// </summary>
        /// <param name="site">The Site</param>
        /// <param name="date">The date required - e.g. yesterday</param>
        /// <returns>A list of standing data meters (NMIs)</returns>
        List<StandingDataMeters> GetStandingDataMeters(string site, DateTime date);
        /// <summary>
        /// Configuration in force across the range.
        /// </summary>
        List<MarketConfig> GetMarketConfigs(string site, DateTime fromdate, DateTime todate);

        /// <summary>
        /// Get the list of sites in the Billing Site Table (ExternalDB)
        /// </summary>
        /// <returns>A list of billing sites</returns>
        List<BillingSite> GetBillingSites();

        /// <summary>
        /// Get the NMI market configuration for a particular site
        /// </summary>
        /// <param name="site">The Site</param>
        /// <param name="includeChildSites">Should child sites be including</param>
        /// <param name="includeParentSite">Should parent sites be including</param>
        /// <returns></returns>
        TaldazaMarketConfig GetTaldazaMarketConfig(string site, bool includeChildSites = false, bool includeParentSite = false);

        /// <summary>
        /// The node identifier in force on the given date.
        /// </summary>
        TransmissionNodeIdentifier GetTransmissionNodeIdentifier(string site, DateTime date);
    }


}
