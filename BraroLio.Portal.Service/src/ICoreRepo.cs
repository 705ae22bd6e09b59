/*
 * Repository contract over the portal database, built on Entity Framework Core. Each entity type
 * is reached through an ICoreEntity property, and changes are written with SaveChanges or
 * SaveChangesAsync. Callers can bracket work in an explicit transaction or hand a delegate to
 * ExecuteUnitOfWork. Set-based database commands recalculate account hierarchy, estimates,
 * time-of-use, quality metrics and parent profiles for a date range, and the raw connection,
 * connection string and DatabaseFacade are open for work the entity sets don't cover.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities.Settlement;

namespace BraroLio.Portal.Service;

public interface ICoreRepo
{
    /// <summary>
    /// Both async and blocking saves are offered, so synchronous callers need not block on a task.
    /// </summary>
    Task SaveChangesAsync();
    void SaveChanges();
    /// <summary>
    /// One ICoreEntity property per entity type, covering logins and orgs, customers and accounts,
    /// meter data, invoicing, payments and statements, replication, progressive purchasing,
    /// markets, calendars, jobs, alerts and the outbox.
    /// </summary>
    ICoreEntity<Login> Logins { get; }
    ICoreEntity<Org> Orgs { get; }
    ICoreEntity<Resource> Resources { get; }
    ICoreEntity<OrgResource> OrgResources { get; }
    ICoreEntity<OrgSetting> OrgSettings { get; }
    ICoreEntity<Membership> Memberships { get; }
    ICoreEntity<Grant> Grants { get; }
    ICoreEntity<Group> Groups { get; }
    ICoreEntity<User> Users { get; }
    ICoreEntity<Invitation> Invitations { get; }
    ICoreEntity<EventLog> Events { get; }
    ICoreEntity<Note> Notes { get; }
    ICoreEntity<LabelEntityType> LabelEntityTypes { get; }
    ICoreEntity<Customer> Customers { get; }
    ICoreEntity<UserCustomer> UserCustomers { get; }
    ICoreEntity<UserAccount> UserAccounts { get; }
    ICoreEntity<Label> Labels { get; }
    ICoreEntity<LabelMember> LabelMembers { get; }
    ICoreEntity<Account> Accounts { get; }
    ICoreEntity<AccountDocument> AccountDocuments { get; }
    ICoreEntity<Contact> Contacts { get; }
    ICoreEntity<ContactLink> ContactLinks { get; }
    ICoreEntity<MetricInvoiceSummary> MetricInvoiceSummaries { get; }
    ICoreEntity<MetricInvoiceChargeBreakDown> MetricInvoiceChargeBreakDowns { get; }
    ICoreEntity<AccountMeterDataMetric> AccountMeterDataMetrics { get; }
    ICoreEntity<FileRequestDownload> FileRequestDownloads { get; }
    ICoreEntity<PortalFile> PortalFiles { get; }
    ICoreEntity<Connection> Connections { get; }
    ICoreEntity<MeterReadVersion> MeterReadVersions { get; }
    ICoreEntity<MeterRead> MeterReads { get; }
    ICoreEntity<MeterDataQuality> MeterDataQualities { get; }
    ICoreEntity<Invoice> Invoices { get; }
    ICoreEntity<InvoiceLineItem> InvoiceLineItems { get; }
    /// <summary>
    /// The invoice line items as a plain query (the same rows as InvoiceLineItems.Items).
    /// </summary>
    IQueryable<InvoiceLineItem> InvoicesLineItems { get; }
    ICoreEntity<BankTransaction> BankTransactions { get; }
    ICoreEntity<ReplicationActivityNode> ReplicationActivityNodes { get; }
    ICoreEntity<ReplicationJobNode> ReplicationJobNodes { get; }
    ICoreEntity<ReplicationLog> ReplicationLogs { get; }
    ICoreEntity<Payment> Payments { get; }
    ICoreEntity<Allocation> Allocations { get; }
    ICoreEntity<Statement> Statements { get; }
    ICoreEntity<StatementItem> StatementItems { get; }
    ICoreEntity<AccountChildConnectionMapping> AccountChildConnectionMappings { get; }
    ICoreEntity<PurchaseGroup> PurchaseGroups { get; }
    ICoreEntity<PurchaseGroupUser> PurchaseGroupUsers { get; }
    ICoreEntity<PurchaseContract> PurchaseContracts { get; }
    ICoreEntity<PurchaseContractPeriod> PurchaseContractPeriods { get; }
    ICoreEntity<Market> Markets { get; }
    ICoreEntity<Product> Products { get; }
    ICoreEntity<ProductPeriod> ProductPeriods { get; }
    ICoreEntity<ProductPriceHistory> ProductPriceHistory { get; }
    ICoreEntity<ProductMarketDepth> ProductMarketDepths { get; }
    ICoreEntity<ProductMarketDepthOpenTrade> ProductMarketDepthOpenTrades { get; }
    ICoreEntity<Calendar> Calendars { get; }
    ICoreEntity<CalendarDay> CalendarDays { get; }
    ICoreEntity<PurchaseSwap> PurchaseSwaps { get; }
    ICoreEntity<ContractNomination> ContractNominations { get; }
    ICoreEntity<NominationOffer> NominationOffers { get; }
    ICoreEntity<Job> Jobs { get; }
    ICoreEntity<Alert> Alerts { get; }
    ICoreEntity<UserAlert> UserAlerts { get; }
    ICoreEntity<JobInstance> JobInstances { get; }
    ICoreEntity<Outbox> Outboxes { get; }
    ICoreEntity<EventType> EventTypes { get; }
    ICoreEntity<Contract> Contracts { get; }
    /// <summary>
    /// Begin, commit and rollback are separate calls, so a caller that begins a transaction has to
    /// end it with a commit or a rollback itself.
    /// </summary>
    void BeginTransaction();
    void CommitTransaction();

    void RollbackTransaction();

    /// <summary>
    /// The delegate receives a repository to work through and reports its outcome as a Task of
    /// bool.
    /// </summary>
    Task ExecuteUnitOfWork(Func<ICoreRepo, Task<bool>> action);

    void ClearTracking();
    /// <summary>
    /// Each command returns a Task with no result; apart from the hierarchy update, which takes an
    /// org code, they take one account id and a start and end date.
    /// </summary>
    Task CommandUpdateAccountHierarchy(string orgCode);
    Task CommandGenerateEstimateMeterDataV3(int accountId, DateTime startDate, DateTime endDate);
    Task CommandUpdateAccountDailyTouV3(int accountId, DateTime startDate, DateTime endDate);
    Task CommandUpdateAccountDailyQualityMetricV3(int accountId, DateTime startDate, DateTime endDate);
    Task CommandAggregateParentProfileV2(int accountId, DateTime startDate, DateTime endDate);
    /// <summary>
    /// These give raw access outside the typed entity sets: the connection string, the open
    /// DbConnection and the EF Core DatabaseFacade.
    /// </summary>
    string GetConnectionString();
    System.Data.Common.DbConnection GetDbConnection();
    DatabaseFacade Database { get; }
}
