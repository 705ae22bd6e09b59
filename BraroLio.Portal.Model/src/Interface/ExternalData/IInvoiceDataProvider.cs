/*
 * Declares asynchronous lookups of invoices and invoice line items, filtered by nmi and date range
 * or by a list of ids. It also gives billing line items grouped per nmi for a period, and billing
 * time series for one lnsp or one mdp.
 */
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Portal.Model.Interface.ExternalData
{

    public interface IInvoiceDataProvider
    {
        /// <summary>
        /// Gets the invoices.
        /// </summary>
        /// <param name="nmi">The nmi.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <returns>List&lt;InvoiceDataDto&gt;.</returns>
        Task<List<InvoiceDataDto>> GetInvoices(string nmi, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// category defaults to an empty string when a caller omits it.
        /// </summary>
        Task<List<InvoiceLineItemDto>> GetInvoiceLineItems(string nmi, DateTime fromDate, DateTime toDate, string category = "");
        Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsByIds(List<int> ids);
        Task<List<BillingNmiLineItemsDto>> GetTaldazaInvoiceLineItemsByNmiForPeriod(List<string> nmis, DateTime fromDate, DateTime toDate);
        /// <summary>
        /// Unlike the Taldaza variant above, this one also takes a list of mdp products.
        /// </summary>
        Task<List<BillingNmiLineItemsDto>> GetMdpInvoiceLineItemsByNmiForPeriod(List<string> nmis, List<string> mdpProducts, DateTime fromDate, DateTime toDate);
        Task<List<BillingTimeSeriesDto>> GetNetworkAmountsTimeSeriesForLnsp(string lnsp, DateTime fromDate, DateTime toDate);
        Task<List<BillingTimeSeriesDto>> GetMeeteringAmountsTimeSeriesForMdp(string mdp, List<string> mdpProducts, DateTime fromDate, DateTime toDate);
    }
}
