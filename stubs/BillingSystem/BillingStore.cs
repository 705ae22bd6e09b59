// STAND-IN: the store of an org's own billing system, which is outside this program. Its records
// live in the PostgreSQL schema "billing" of the database the org's setting
// ExternalOrgProviderConnection names (empty: the portal's own database). The tables (snake_case
// names, see README "Stand-ins") are created when the server starts; a person fills them with SQL.
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Stubs.BillingSystem;

public class BillingStore(string connection) : DbContext
{
    static BillingStore()
    {
        // Dates are kept as the billing system wrote them (no time zone), as the portal's own store does.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    /// <summary>
    /// Connection strings already checked in this process; after a restart each one is checked
    /// again.
    /// </summary>
    private static readonly ConcurrentDictionary<string, bool> Created = new();

    public DbSet<BillingCustomer> Customers => Set<BillingCustomer>();
    public DbSet<BillingAccount> Accounts => Set<BillingAccount>();
    public DbSet<BillingContact> Contacts => Set<BillingContact>();
    public DbSet<BillingSite> Sites => Set<BillingSite>();
    public DbSet<BillingMeterRead> MeterReads => Set<BillingMeterRead>();
    public DbSet<BillingInvoice> Invoices => Set<BillingInvoice>();

    protected override void OnConfiguring(DbContextOptionsBuilder options) =>
        options.UseNpgsql(connection).UseSnakeCaseNamingConvention();

    protected override void OnModelCreating(ModelBuilder model)
    {
        model.HasDefaultSchema("billing");
        model.Entity<BillingCustomer>().HasKey(x => x.CustomerId);
        model.Entity<BillingCustomer>().HasIndex(x => x.CustomerNumber).IsUnique();
        model.Entity<BillingAccount>().HasKey(x => x.AccountId);
        model.Entity<BillingAccount>().HasIndex(x => x.AccountNumber).IsUnique();
        model.Entity<BillingAccount>().Property(x => x.Status).HasDefaultValue("Active");
        model.Entity<BillingAccount>().Property(x => x.Balance).HasDefaultValue(0m);
        model.Entity<BillingContact>().HasKey(x => x.ContactId);
        model.Entity<BillingSite>().HasKey(x => x.SiteCode);
        model.Entity<BillingMeterRead>().HasKey(x => x.MeterReadId);
        model.Entity<BillingMeterRead>().HasIndex(x => new { x.SiteCode, x.ReadTime });
        model.Entity<BillingMeterRead>().Property(x => x.ChannelType).HasConversion<string>().HasDefaultValue(MeterChannelType.ActiveEnergyImport);
        model.Entity<BillingMeterRead>().Property(x => x.Quality).HasConversion<string>().HasDefaultValue(ReadQuality.Actual);
        model.Entity<BillingMeterRead>().Property(x => x.IntervalMinutes).HasDefaultValue(30);
        model.Entity<BillingInvoice>().HasKey(x => x.InvoiceNumber);
    }

    /// <summary>
    /// Creates the schema and its tables in the named database once, when the schema is not there yet.
    /// </summary>
    public static void EnsureCreated(string connection)
    {
        // Unlike EF Core's Database.EnsureCreated, which makes no tables when the database already
        // holds any, this checks only for the billing schema. The tables are therefore made beside
        // the portal's own, and a billing schema that already exists without some of its tables is
        // left as it is.
        if (Created.ContainsKey(connection)) return;
        lock (Created)
        {
            if (Created.ContainsKey(connection)) return;
            using var db = new BillingStore(connection);
            var exists = db.Database.SqlQueryRaw<bool>(
                "SELECT EXISTS (SELECT 1 FROM information_schema.schemata WHERE schema_name = 'billing') AS \"Value\"").Single();
            if (!exists)
                db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript());
            Created[connection] = true;
        }
    }
}

public class BillingCustomer
{
    public int CustomerId { get; set; }
    public string CustomerNumber { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
}

public class BillingAccount
{
    public int AccountId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public string AccountName { get; set; } = string.Empty;
    public string? CustomerNumber { get; set; }
    public int? ParentAccountId { get; set; }
    public string? SiteCode { get; set; }
    public string Status { get; set; } = "Active";
    public decimal Balance { get; set; }
    public string? SiteNickName { get; set; }
    public string? AccessDetails { get; set; }
    public string? Hazard { get; set; }
    public string? SiteAddress { get; set; }
    public string? SiteSuburb { get; set; }
    public string? SiteState { get; set; }
    public string? SitePostcode { get; set; }
    public string? BillingAddressee { get; set; }
    public string? BillingAddressLine { get; set; }
    public string? BillingSuburb { get; set; }
    public string? BillingState { get; set; }
    public string? BillingPostcode { get; set; }
    public string? BillingCountry { get; set; }
}

public class BillingContact
{
    public int ContactId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? Mobile { get; set; }
    public bool IsPrimary { get; set; }
}

public class BillingSite
{
    public string SiteCode { get; set; } = string.Empty;
    public string SiteName { get; set; } = string.Empty;
    public string? AccountNumber { get; set; }
    public string? NetworkCode { get; set; }
    public string? NetworkName { get; set; }
    public string? DataAgentCode { get; set; }
    public string? DataAgentName { get; set; }
    public string? MeterTypeCode { get; set; }
    public string? ReadTypeCode { get; set; }
    public bool LifeSupport { get; set; }
    public bool SensitiveLoad { get; set; }
    public string? Address { get; set; }
    public string? Suburb { get; set; }
    public string? State { get; set; }
    public string? Postcode { get; set; }
    public string? Tni { get; set; }
    public decimal? Dlf { get; set; }
}

/// <summary>
/// One interval read of one meter channel; ReadTime is the interval's start.
/// </summary>
public class BillingMeterRead
{
    public long MeterReadId { get; set; }
    public string SiteCode { get; set; } = string.Empty;
    public string MeterSerial { get; set; } = string.Empty;
    public string Channel { get; set; } = "E1";
    public MeterChannelType ChannelType { get; set; }
    public int IntervalMinutes { get; set; } = 30;
    public DateTime ReadTime { get; set; }
    public decimal Value { get; set; }
    public ReadQuality Quality { get; set; }
}

public class BillingInvoice
{
    public string InvoiceNumber { get; set; } = string.Empty;
    public string AccountNumber { get; set; } = string.Empty;
    public DateTime IssueDate { get; set; }
    public DateTime? BilledFrom { get; set; }
    public DateTime? BilledTo { get; set; }
    public DateTime? DueDate { get; set; }
    public decimal Total { get; set; }
}

