using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Model.Models.ExternalOrgs;
using Product = BraroLio.Portal.Model.Models.Product;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    /// <summary>
    /// Access to the rate card database
    /// </summary>
    public interface IProductDataProvider : IDisposable
    {
        /// <summary>
        /// Get New Product Rates
        /// </summary>
        /// <param name="network">Network Service Provider</param>
        /// <param name="tarrifCodes">Tariff codes for network provider - null for all tarrifs</param>
        /// <param name="fromDate">From date</param>
        /// <param name="toDate">To Date</param>
        /// <returns>A list of product rates</returns>
        List<ProductRate> GetProductRates(string network, List<string> tarrifCodes, DateOnly fromDate, DateOnly toDate);

        /// <summary>
        /// Get the swap contract used during the period by an NMI
        /// </summary>
        /// <param name="nmi">The National Meter Identifier</param>
        /// <param name="fromDate">The from date</param>
        /// <param name="toDate">The to date</param>
        /// <returns>A list of tariffs needed to complete the invoice</returns>
        List<string?> GetTariffsForNmi(string nmi, DateOnly fromDate, DateOnly toDate);

        /// <summary>
        /// All swap contracts.
        /// </summary>
        List<SwapContract> GetSwapContracts();

        /// <summary>
        /// Rates for a group and calculation type.
        /// </summary>
        List<RateCardRate> GetRateCardRates(string group, eRateCardCalcType calctype);

        /// <summary>
        /// Products for the group and rate card on the given date.
        /// </summary>
        List<AccountProduct> GetExternalMarginalProducts(string group, string externalRateCard, string ExternalRetailProduct, eRateCardCalcType calctype, DateTime date);

        /// <summary>
        /// Sample accounts used for the contract on the date.
        /// </summary>
        List<SampleAccount> GetContractSampleAccount(string ExternalMarginRateCard, string ExternalRetailProduct, DateTime date);
        
        /// <summary>
        /// Products matching the listed names.
        /// </summary>
        List<Product> GetProducts(List<string> product);

        (string rateCardName, string ProductName) GetRetailRateCardProduct(string accountNumber, string meterType, string profile, DateTime date);

        /// <summary>
        /// The margin is applied as a decimal argument to the rates returned.
        /// </summary>
        List<SwapContractRate> GetContractRate(string meterType, string profile, string ExternalRetailRateCard, string ExternalRetailProduct, decimal margin, DateTime date);

        /// <summary>
        /// Tariff in force on the date, by account.
        /// </summary>
        string GetContractWholesaleTariff(string accountNumber, DateTime date);
        /// <summary>
        /// The same lookup by NMI.
        /// </summary>
        string GetContractWholesaleTariffByNmi(string nmi, DateTime date);

        /// <summary>
        /// Seasons and days define a time of use by name.
        /// </summary>
        List<TouSeason> GetSwapContractTouSeasons(string touName);
        List<SwapContracTouDay> GetSwapContracTouDays(string touName);

        /// <summary>
        /// Sites covered by the named contract.
        /// </summary>
        List<SwapContractSites> GetSwapContractSites(string ContractName);

        /// <summary>
        /// Get The SwapContract used on a particular day for a NMI
        /// </summary>
        /// <param name="nmi"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        string GetSiteSwapContract(string nmi, DateTime date);

        /// <summary>
        /// Get the New Product Rate Overrides
        /// </summary>
        /// <param name="network">Network Service Provider</param>
        /// <param name="nmi">Nmi</param>
        /// <param name="tariffCodes">Tariff codes for network provider - null for all tarrifs</param>
        /// <param name="fromDate">From date</param>
        /// <param name="toDate">To Date</param>
        /// <returns>A list of product rates</returns>
        List<ProductRate> GetProductRateOverrides(string network, string nmi, List<string> tariffCodes, DateOnly fromDate, DateOnly toDate);
    }
}
