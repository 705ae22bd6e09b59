using System.Threading.Tasks;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The root of all per-org APIs. Each property gives access to one area of the org, such as
    /// users, purchasing, billing, files or settings, and its base supplies the read and update
    /// members for OrgDataDto and OrgUpdateDto. A new area must be added here as a property so that
    /// callers can reach it from an org instance. The Job and JobRun areas are described as needing
    /// admin access, so callers without it should not expect them to succeed. SearchAsync searches
    /// entities within this same org only and returns a SearchResult. All members are properties
    /// except SearchAsync, so an implementer must provide an instance for every area even when a
    /// caller uses only one of them.
    /// </summary>
    public interface IOrgInstance : IEntityInstance<OrgDataDto, OrgUpdateDto>
    {
        /// <summary>
        /// Provides access to report.
        /// </summary>
        IReport Report { get; }
 
        /// <summary>
        /// The api for resources.
        /// </summary>
        IResource Resource { get; }

        /// <summary>
        /// And api for core users.
        /// </summary>
        IUser User { get; }

        /// <summary>
        /// The me api.
        /// </summary>
        IUserMe Me { get; }

        /// <summary>
        /// An api accessing the list of user accounts.
        /// </summary>
        IUserAccount UserAccount { get; }

        /// <summary>
        /// The access point for memberships.
        /// </summary>
        IMembership Membership { get; }

        /// <summary>
        /// An api accessing the list of Account groups.
        /// </summary>
        IPurchaseGroupUser PurchaseGroupUsers { get; }

        /// <summary>
        /// An api accessing the list of Groups.
        /// </summary>
        IGroup Group { get; }

        /// <summary>
        /// The grants
        /// </summary>
        IGrant Grant { get; }

        /// <summary>
        /// The invitation access point.
        /// </summary>
        IInvitation Invitation { get; }

        /// <summary>
        /// An api accessing the list of purchasing groups.
        /// </summary>
        IPurchaseGroup PurchaseGroup { get; }

        /// <summary>
        /// The contract api.
        /// </summary>
        IPurchaseContract PurchaseContract { get; }

        /// <summary>
        /// The contract period api.
        /// </summary>
        IPurchaseContractPeriod PurchaseContractPeriod { get; }

        /// <summary>
        /// The nominations for a contract.
        /// </summary>
        IContractNomination ContractNomination { get; }

        /// <summary>
        /// The audit api.
        /// </summary>
        IAudit Audit { get; }

        /// <summary>
        /// Access to accounts.
        /// </summary>
        IAccount Account { get; }

        /// <summary>
        /// The transactions.
        /// </summary>
        ITransaction Transactions { get; }

        /// <summary>
        /// The api for sites.
        /// </summary>
        ISite Site { get; }

        /// <summary>
        /// sites history
        /// </summary>
        ISiteHistory SiteHistory { get; }

        /// <summary>
        /// Access to invoices.
        /// </summary>
        IInvoice Invoice { get; }

        /// <summary>
        /// Access to payments.
        /// </summary>
        IPayment Payment { get; }

        /// <summary>
        /// Access to statements.
        /// </summary>
        IStatement Statement { get; }

        /// <summary>
        /// The Rate card access point.
        /// </summary>
        IRateCard RateCard { get; }

        /// <summary>
        /// Access to meter data.
        /// </summary>
        IMeterData MeterData { get; }


        /// <summary>
        /// Access point for system events.
        /// </summary>
        IEvent Event { get; }


        /// <summary>
        /// Access point file file download request via
        /// a request.
        /// </summary>
        IFileDownloadRequest FileDownloadRequest { get; }

        /// <summary>
        /// Access point for portal files.
        /// </summary>
        IPortalFile PortalFile { get; }

        /// <summary>
        /// Access point for products.
        /// </summary>
        IProduct Product { get; }
        
        /// <summary>
        /// Access point for time of use.
        /// </summary>
        ITimeOfUse TimeOfUse { get; }

        /// <summary>
        /// Access point for calendars.
        /// </summary>
        ICalendar Calendar { get; }

        /// Access point for break sets.
        /// </summary>
        IBreakSet BreakSet { get; }

        /// <summary>
        /// Access point for options.
        /// </summary>
        IOption Option { get; }

        /// <summary>
        /// Access point for dashboards.
        /// </summary>
        IDashboard Dashboard { get; }

        /// <summary>
        /// Access point for metrics.
        /// </summary>
        IMetric Metric { get; }

        /// <summary>
        /// Access point for notifications
        /// </summary>
        INotification Notification { get; }

        /// <summary>
        /// Access point for interactions
        /// </summary>
        IInteraction Interaction { get; }

        /// <summary>
        /// Access point for service requests
        /// </summary>
        IServiceRequest ServiceRequest { get; }

        /// <summary>
        /// Access point for jobs. Requires admin access.
        /// </summary>
        IJob Job { get; }

        /// <summary>
        /// Access point for job run. Requires admin acces.
        /// </summary>
        IJobRun JobRun { get; }

        /// <summary>
        /// Access point for all billing
        /// </summary>
        IBilling Billing { get; }

        /// <summary>
        /// Access point for Data Point.
        /// </summary>
        IDataPoint DataPoint { get; }

        /// <summary>
        /// Access point for Note
        /// </summary>
        INote Note { get; }

        /// <summary>
        /// Access point for Label.
        /// </summary>
        ILabelEntitySelector Label { get; }

        /// <summary>
        /// Access point for Customer.
        /// </summary>
        ICustomer Customer { get; }

        /// <summary>
        /// Access point for wholesale prices.
        /// </summary>
        IWholeSalePrice WholeSalePrice { get; }

        /// <summary>
        /// Search for entities in the target org.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        Task<SearchResult> SearchAsync(string text);

        /// <summary>
        ///  Access point for dashboard within the org.
        /// </summary>
        IPpDashboard PpDashboard { get; }

        /// <summary>
        /// Access to the swap contract api.
        /// </summary>
        ISwapContract SwapContract { get; }

        /// <summary>
        /// Acces point for a setting.
        /// </summary>
        IOrgSetting OrgSetting { get;  }

        /// <summary>
        /// The api for swap auctions.
        /// </summary>
        IPurchaseSwap PurchaseSwap { get; }

        /// <summary>
        /// Access point for alerts.
        /// </summary>
        IAlert Alert { get; }
    }
}
