/*
 * Serves as the portal's EF Core DbContext and hands each entity set out as a CoreEntity wrapper,
 * cached per type for the life of the context. The model is built in three steps: every
 * ICoreEntity<> type named by ICoreRepo is registered, MapModel adds keys and paired navigations,
 * and then the SQL Server column types and string nullability are adjusted for PostgreSQL. Every
 * save goes through the overridden SaveChanges(Async). Each override first stamps new ICreatedBy
 * rows and captures IAuditable changes, then saves, then adds the audit events and saves a second
 * time. ExecuteUnitOfWork wraps a caller's work in one transaction, and the stored-procedure
 * commands always throw.
 */
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Entities.Settlement;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Service;

/// <summary>
/// The portal database (PostgreSQL through Npgsql): every entity set ICoreRepo names is mapped from
/// the model; what the model says only for SQL Server is mapped in OnModelCreating.
/// </summary>
public partial class CoreRepo : DbContext, ICoreRepo
{
    /// <summary>
    /// The switch is set in the static constructor, so it is in place before any CoreRepo instance
    /// exists and before its first connection or query.
    /// </summary>
    static CoreRepo()
    {
        // The entities keep local and unspecified DateTime values (SQL Server "datetime"); store them
        // as "timestamp without time zone" as they are.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    /// <summary>
    /// This is null when no resolver is injected. In that case StampCreated leaves CreatedBy and
    /// CreatedName null, and AuditEntries records an empty user.
    /// </summary>
    private readonly IIdentityResolver? _identityResolver;

    public CoreRepo(DbContextOptions<CoreRepo> options, IIdentityResolver? identityResolver = null) : base(options)
    {
        _identityResolver = identityResolver;
    }

    /// <summary>
    /// The cache maps an entity type to its CoreEntity&lt;T&gt;, so repeated property reads return
    /// the same wrapper within one context instance.
    /// </summary>
    private readonly Dictionary<Type, object> _entities = new();

    /// <summary>
    /// Wrappers are created lazily on first access. For example, reading Orgs twice creates one
    /// CoreEntity&lt;Org&gt; over Set&lt;Org&gt;() and then returns it from _entities.
    /// </summary>
    private ICoreEntity<T> Entity<T>() where T : class
    {
        if (!_entities.TryGetValue(typeof(T), out var entity))
            _entities[typeof(T)] = entity = new CoreEntity<T>(Set<T>());
        return (ICoreEntity<T>)entity;
    }

    public ICoreEntity<Login> Logins => Entity<Login>();
    public ICoreEntity<Org> Orgs => Entity<Org>();
    public ICoreEntity<Resource> Resources => Entity<Resource>();
    public ICoreEntity<OrgResource> OrgResources => Entity<OrgResource>();
    public ICoreEntity<OrgSetting> OrgSettings => Entity<OrgSetting>();
    public ICoreEntity<Membership> Memberships => Entity<Membership>();
    public ICoreEntity<Grant> Grants => Entity<Grant>();
    public ICoreEntity<Group> Groups => Entity<Group>();
    public ICoreEntity<User> Users => Entity<User>();
    public ICoreEntity<Invitation> Invitations => Entity<Invitation>();
    public ICoreEntity<EventLog> Events => Entity<EventLog>();
    public ICoreEntity<Note> Notes => Entity<Note>();
    public ICoreEntity<LabelEntityType> LabelEntityTypes => Entity<LabelEntityType>();
    public ICoreEntity<Customer> Customers => Entity<Customer>();
    public ICoreEntity<UserCustomer> UserCustomers => Entity<UserCustomer>();
    public ICoreEntity<UserAccount> UserAccounts => Entity<UserAccount>();
    public ICoreEntity<Label> Labels => Entity<Label>();
    public ICoreEntity<LabelMember> LabelMembers => Entity<LabelMember>();
    public ICoreEntity<Account> Accounts => Entity<Account>();
    public ICoreEntity<AccountDocument> AccountDocuments => Entity<AccountDocument>();
    public ICoreEntity<Contact> Contacts => Entity<Contact>();
    public ICoreEntity<ContactLink> ContactLinks => Entity<ContactLink>();
    public ICoreEntity<MetricInvoiceSummary> MetricInvoiceSummaries => Entity<MetricInvoiceSummary>();
    public ICoreEntity<MetricInvoiceChargeBreakDown> MetricInvoiceChargeBreakDowns => Entity<MetricInvoiceChargeBreakDown>();
    public ICoreEntity<AccountMeterDataMetric> AccountMeterDataMetrics => Entity<AccountMeterDataMetric>();
    public ICoreEntity<FileRequestDownload> FileRequestDownloads => Entity<FileRequestDownload>();
    public ICoreEntity<PortalFile> PortalFiles => Entity<PortalFile>();
    public ICoreEntity<Connection> Connections => Entity<Connection>();
    public ICoreEntity<MeterReadVersion> MeterReadVersions => Entity<MeterReadVersion>();
    public ICoreEntity<MeterRead> MeterReads => Entity<MeterRead>();
    public ICoreEntity<MeterDataQuality> MeterDataQualities => Entity<MeterDataQuality>();
    public ICoreEntity<Invoice> Invoices => Entity<Invoice>();
    public ICoreEntity<InvoiceLineItem> InvoiceLineItems => Entity<InvoiceLineItem>();
    /// <summary>
    /// This is the same DbSet that InvoiceLineItems wraps, exposed only for querying. Because it is
    /// not an ICoreEntity&lt;&gt;, OnModelCreating's loop skips it, and the type is registered
    /// through InvoiceLineItems.
    /// </summary>
    public IQueryable<InvoiceLineItem> InvoicesLineItems => Set<InvoiceLineItem>();
    public ICoreEntity<BankTransaction> BankTransactions => Entity<BankTransaction>();
    public ICoreEntity<ReplicationActivityNode> ReplicationActivityNodes => Entity<ReplicationActivityNode>();
    public ICoreEntity<ReplicationJobNode> ReplicationJobNodes => Entity<ReplicationJobNode>();
    public ICoreEntity<ReplicationLog> ReplicationLogs => Entity<ReplicationLog>();
    public ICoreEntity<Payment> Payments => Entity<Payment>();
    public ICoreEntity<Allocation> Allocations => Entity<Allocation>();
    public ICoreEntity<Statement> Statements => Entity<Statement>();
    public ICoreEntity<StatementItem> StatementItems => Entity<StatementItem>();
    public ICoreEntity<AccountChildConnectionMapping> AccountChildConnectionMappings => Entity<AccountChildConnectionMapping>();
    public ICoreEntity<PurchaseGroup> PurchaseGroups => Entity<PurchaseGroup>();
    public ICoreEntity<PurchaseGroupUser> PurchaseGroupUsers => Entity<PurchaseGroupUser>();
    public ICoreEntity<PurchaseContract> PurchaseContracts => Entity<PurchaseContract>();
    public ICoreEntity<PurchaseContractPeriod> PurchaseContractPeriods => Entity<PurchaseContractPeriod>();
    public ICoreEntity<Market> Markets => Entity<Market>();
    public ICoreEntity<Product> Products => Entity<Product>();
    public ICoreEntity<ProductPeriod> ProductPeriods => Entity<ProductPeriod>();
    public ICoreEntity<ProductPriceHistory> ProductPriceHistory => Entity<ProductPriceHistory>();
    public ICoreEntity<ProductMarketDepth> ProductMarketDepths => Entity<ProductMarketDepth>();
    public ICoreEntity<ProductMarketDepthOpenTrade> ProductMarketDepthOpenTrades => Entity<ProductMarketDepthOpenTrade>();
    public ICoreEntity<Calendar> Calendars => Entity<Calendar>();
    public ICoreEntity<CalendarDay> CalendarDays => Entity<CalendarDay>();
    public ICoreEntity<PurchaseSwap> PurchaseSwaps => Entity<PurchaseSwap>();
    public ICoreEntity<ContractNomination> ContractNominations => Entity<ContractNomination>();
    public ICoreEntity<NominationOffer> NominationOffers => Entity<NominationOffer>();
    public ICoreEntity<Job> Jobs => Entity<Job>();
    public ICoreEntity<Alert> Alerts => Entity<Alert>();
    public ICoreEntity<UserAlert> UserAlerts => Entity<UserAlert>();
    public ICoreEntity<JobInstance> JobInstances => Entity<JobInstance>();
    public ICoreEntity<Outbox> Outboxes => Entity<Outbox>();
    public ICoreEntity<EventType> EventTypes => Entity<EventType>();
    public ICoreEntity<Contract> Contracts => Entity<Contract>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The model is every type ICoreRepo hands out as an entity set.
        foreach (var property in typeof(ICoreRepo).GetProperties())
        {
            // Only ICoreEntity<T> properties register entity T. The entity set properties must
            // exist on ICoreRepo, not just on this class, or their types stay out of the model.
            if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(ICoreEntity<>))
                modelBuilder.Entity(property.PropertyType.GetGenericArguments()[0]);
        }

        base.OnModelCreating(modelBuilder);
        // MapModel runs after registration, because it reads b.Model.GetEntityTypes(). It runs
        // before the loop below, so keys it declares, such as LabelEntityType's string
        // LabelEntityTypeName, are already keys when IsKey() is checked and stay required.
        MapModel(modelBuilder);

        foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(e => e.GetProperties()))
        {
            // SQL Server's "datetime" has no PostgreSQL type of that name.
            if (string.Equals(property.GetColumnType(), "datetime", StringComparison.OrdinalIgnoreCase))
                property.SetColumnType("timestamp without time zone");
            // Text columns the code leaves unset (Login.Mobile, EmailVerificationCode ...) are declared
            // as non-nullable strings; only key text stays required.
            if (property.ClrType == typeof(string) && !property.IsKey())
                property.IsNullable = true;
        }
    }

    /// <summary>
    /// The base call ends in the virtual SaveChangesAsync(bool, CancellationToken) override, so
    /// this path also stamps and audits.
    /// </summary>
    public new Task SaveChangesAsync() => base.SaveChangesAsync();

    // ICreatedBy: a new record carries its creation time and the request's signed-in user (none in a
    // background job); nothing in the services sets them. IAuditable: each added or changed entity
    // writes its audit entry, made after the save so that a new entity's key is known.
    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        // Stamping comes before AuditEntries, so the stamped CreatedUtc and CreatedBy values
        // appear among an added entity's audited properties.
        StampCreated();
        // The audit entries must be collected before the save. After a successful save with
        // acceptAllChangesOnSuccess, entries become Unchanged and IsModified is cleared, so the
        // changes could no longer be read.
        var audits = AuditEntries();
        var count = base.SaveChanges(acceptAllChangesOnSuccess);
        if (audits.Count == 0) return count;
        Events.AddRange(audits.Select(x => x.Entity.CreateAuditLog(x.Entry)).ToArray());
        // The second save calls the base method directly. It therefore writes only the new
        // EventLog rows, without stamping or auditing them again, and the returned count includes
        // those rows.
        return count + base.SaveChanges(acceptAllChangesOnSuccess);
    }

    public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        StampCreated();
        var audits = AuditEntries();
        var count = await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        if (audits.Count == 0) return count;
        Events.AddRange(audits.Select(x => x.Entity.CreateAuditLog(x.Entry)).ToArray());
        return count + await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    /// <summary>
    /// The added or modified IAuditable entities, each with its change: the entity's name, the state's
    /// name as the action, the request's user and the changed properties (a new entity's all but a generated key) as a
    /// JSON list of ValueChanged.
    /// </summary>
    private List<(IAuditable Entity, Model.Models.EntityEntryModel Entry)> AuditEntries()
    {
        var user = _identityResolver?.Resolve()?.Email ?? string.Empty;
        // Deleted entities are never audited. An entity passed to Update has every property marked
        // modified, so all of them appear as changes.
        return ChangeTracker.Entries<IAuditable>().Where(x => x.State is EntityState.Added or EntityState.Modified)
            .Select(x => (x.Entity, new Model.Models.EntityEntryModel
            {
                EntityName = x.Metadata.ClrType.Name,
                Action = x.State.ToString(),
                CreatedBy = user,
                Properties = x.Properties.Where(p => x.State == EntityState.Added ? !p.IsTemporary : p.IsModified)
                    .Select(p => new ValueChanged
                    {
                        PropertyName = p.Metadata.Name,
                        OriginalValue = x.State == EntityState.Added ? null : p.OriginalValue?.ToString(),
                        CurrentValue = p.CurrentValue?.ToString(),
                    }).ToList().ToJson(),
            })).ToList();
    }

    private void StampCreated()
    {
        var identity = _identityResolver?.Resolve();
        foreach (var entry in ChangeTracker.Entries<ICreatedBy>().Where(x => x.State == EntityState.Added))
        {
            // A CreatedUtc that is already set is kept. Only the default DateTime value is
            // replaced with the current UTC time.
            if (entry.Entity.CreatedUtc == default) entry.Entity.CreatedUtc = DateTime.UtcNow;
            // The ??= operator keeps any value the caller assigned. When no identity resolves, the
            // value assigned is null.
            entry.Entity.CreatedBy ??= identity?.UniqueUserId!;
            entry.Entity.CreatedName ??= (identity?.Name ?? identity?.Email)!;
        }
    }

    public new void SaveChanges() => base.SaveChanges();

    /// <summary>
    /// The transaction is held by Database, so CommitTransaction and RollbackTransaction act on the
    /// one begun here and must follow it.
    /// </summary>
    public void BeginTransaction() => Database.BeginTransaction();

    public void CommitTransaction() => Database.CommitTransaction();

    public void RollbackTransaction() => Database.RollbackTransaction();

    /// <summary>
    /// Runs the action in a transaction: saved and committed when it returns true, rolled back when
    /// it returns false or throws.
    /// </summary>
    public async Task ExecuteUnitOfWork(Func<ICoreRepo, Task<bool>> action)
    {
        await using var transaction = await Database.BeginTransactionAsync();
        try
        {
            // The action receives this same context, so anything it adds or changes is saved by
            // the call below, inside the transaction.
            if (await action(this))
            {
                // This goes through the override with the default cancellation token, so stamps
                // and audit events are saved and committed together with the action's changes.
                await base.SaveChangesAsync();
                await transaction.CommitAsync();
            }
            else
            {
                await transaction.RollbackAsync();
            }
        }
        catch
        {
            // Tracked changes are not cleared here, so after the exception the context still holds
            // them. ClearTracking discards them.
            await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// Every tracked entity is detached, and any pending adds, changes and deletes are dropped
    /// without being saved.
    /// </summary>
    public void ClearTracking() => ChangeTracker.Clear();

    // The account hierarchy and meter data commands are stored procedures of the production database;
    // this database has none of them.
    public Task CommandUpdateAccountHierarchy(string orgCode) =>
        throw new NotSupportedException("The database has no UpdateAccountHierarchy procedure.");

    /// <summary>
    /// These methods are not async, so the exception is thrown at the call itself rather than
    /// stored in a returned Task.
    /// </summary>
    public Task CommandGenerateEstimateMeterDataV3(int accountId, DateTime startDate, DateTime endDate) =>
        throw new NotSupportedException("The database has no GenerateEstimateMeterDataV3 procedure.");

    public Task CommandUpdateAccountDailyTouV3(int accountId, DateTime startDate, DateTime endDate) =>
        throw new NotSupportedException("The database has no UpdateAccountDailyTouV3 procedure.");

    public Task CommandUpdateAccountDailyQualityMetricV3(int accountId, DateTime startDate, DateTime endDate) =>
        throw new NotSupportedException("The database has no UpdateAccountDailyQualityMetricV3 procedure.");

    public Task CommandAggregateParentProfileV2(int accountId, DateTime startDate, DateTime endDate) =>
        throw new NotSupportedException("The database has no AggregateParentProfileV2 procedure.");

    /// <summary>
    /// This returns an empty string, never null, when the context has no connection string.
    /// </summary>
    public string GetConnectionString() => Database.GetConnectionString() ?? string.Empty;

    public DbConnection GetDbConnection() => Database.GetDbConnection();
}

/// <summary>
/// One entity set of the CoreRepo over its DbSet; changes are written by SaveChanges(Async).
/// </summary>
public class CoreEntity<T>(DbSet<T> set) : ICoreEntity<T> where T : class
{
    /// <summary>
    /// Items is the DbSet itself, so query results are tracked by this context unless the caller
    /// asks otherwise.
    /// </summary>
    public IQueryable<T> Items => set;

    /// <summary>
    /// Find returns an already tracked entity without a query. Key values go in key order, for
    /// example (OrgId, ResourceId) for OrgResource.
    /// </summary>
    public T? Get(params object[] key) => set.Find(key);

    public T Add(T entity) => set.Add(entity).Entity;

    /// <summary>
    /// Update marks every property of the entity as modified, so the next save writes all columns.
    /// </summary>
    public void Update(T entity) => set.Update(entity);

    /// <summary>
    /// Remove marks the entity Deleted. The row is deleted at the next save, and no audit entry is
    /// made for it.
    /// </summary>
    public void Delete(T entity) => set.Remove(entity);

    public void AddRange(T[] entities) => set.AddRange(entities);

    public void DeleteRange(T[] entities) => set.RemoveRange(entities);
}
