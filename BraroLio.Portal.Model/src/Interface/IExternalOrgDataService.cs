/*
 * Entry point to one external organisation's data. CanConnect gives a bool connection check, and
 * each property exposes a typed service for sites, accounts, reports, finance transactions,
 * invoices, statements, payments, customers and contacts.
 */
namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// <see cref="IExternalOrgDataService"/>
    /// </summary>
    public interface IExternalOrgDataService
    {
        public bool CanConnect();
        public IExternalSite Site { get; }
        public IExternalAccount Account { get; }
        public IExternalReport Report { get; }
        public IExternalFinanceTransaction FinanceTransaction { get; }
        IExternalInvoice Invoices { get; }
        IExternalStatement Statements { get; }
        IExternalPayments Payments { get; }
        IExternalCustomer Customers { get; }
        IExternalContact Contacts { get; }
    }
}
