/*
 * Gives callers one entry point to an external organisation's data by holding the data service
 * passed to the constructor and handing out its accessors for accounts, sites, reports, finance,
 * invoices, statements, customers, contacts and payments unchanged, plus a connection check
 * answered by that same service.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Model.ExternalOrgs
{
    public class ExternalOrgService : IExternalOrgService
    {
        private IExternalOrgDataService dl;

        public ExternalOrgService(IExternalOrgDataService externalOrgDataService)
        {
            dl = externalOrgDataService;
        }

        public bool CanViewSite(string name)
        {
            return true;
        }

        public bool CanViewAccount(string name)
        {
            return true;
        }

        public bool VerifyConnection()
        {
            return dl.CanConnect();
        }

        /// <summary>
        /// Each accessor reads the data service again on every call, returning whatever it holds at
        /// that moment.
        /// </summary>
        public IExternalAccount Account => dl.Account;

        public IExternalSite Site => dl.Site;

        public IExternalReport Report => dl.Report;

        public IExternalFinanceTransaction FinanceTransaction => dl.FinanceTransaction;

        public IExternalInvoice Invoices => dl.Invoices;

        public IExternalStatement Statements => dl.Statements;

        public IExternalCustomer Customers => dl.Customers;

        public IExternalContact Contacts => dl.Contacts;

        public IExternalPayments Payments => dl.Payments;
    }
}
