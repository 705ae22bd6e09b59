/*
 * Declares the same nine service properties as IExternalOrgDataService without inheriting from it,
 * so an implementer must satisfy each interface separately. It has VerifyConnection where that
 * interface has CanConnect.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IExternalOrgService
    {
        public bool VerifyConnection();
        /// <summary>
        /// Name-based bool checks that decide whether a site or account may be viewed.
        /// </summary>
        public bool CanViewSite(string name);
        public bool CanViewAccount(string name);
        public IExternalSite Site { get; }
        public IExternalAccount Account { get; }
        public IExternalReport Report { get;}
        public IExternalFinanceTransaction FinanceTransaction { get; }

        IExternalInvoice Invoices { get; }
        IExternalStatement Statements { get; }
        IExternalPayments Payments { get; }
        IExternalCustomer Customers { get; }
        IExternalContact Contacts { get; }
    }
}
