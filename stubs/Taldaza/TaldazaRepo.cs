// STAND-IN: replaces the Taldaza back end (network-invoice handling), a separate service that cannot be
// had here. It keeps Taldaza.SharedModel's records (distributors, files, invoice summaries and line items, disputes,
// remittances) in the schema "taldaza" of the server's own PostgreSQL database, created at start, one
// org apart from another by the portal org's id; its controllers answer Taldaza.FrontEnd's routes under
// api/org/{org}/taldaza. The dispute codes it ships are its reference data.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Stubs.Taldaza;

public static class TaldazaServiceCollectionExtensions
{
    /// <summary>
    /// The store on the server's database (ConnectionStrings:Core), its schema made at start, and the
    /// controllers of this assembly.
    /// </summary>
    public static IServiceCollection AddTaldaza(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContext<TaldazaRepo>(o => o.UseNpgsql(config.GetConnectionString("Core")));
        services.AddHostedService<TaldazaSchema>();
        services.AddControllers().AddApplicationPart(typeof(TaldazaRepo).Assembly);
        return services;
    }
}

/// <summary>
/// Taldaza.SharedModel's model in the schema "taldaza". What the stand-in does not keep (acknowledgements, notification,
/// outstanding and remittance files, check lists, stored reconciliation results) is left out of it.
/// </summary>
public class TaldazaRepo(DbContextOptions<TaldazaRepo> options) : DbContext(options)
{
    public const string Schema = "taldaza";

    public DbSet<Distributor> Distributors => Set<Distributor>();
    public DbSet<TaldazaFile> Files => Set<TaldazaFile>();
    public DbSet<InvoiceFile> InvoiceFiles => Set<InvoiceFile>();
    public DbSet<InvoiceSummary> InvoiceSummaries => Set<InvoiceSummary>();
    public DbSet<InvoiceLineItem> LineItems => Set<InvoiceLineItem>();
    public DbSet<UnitOfMeasure> UnitsOfMeasure => Set<UnitOfMeasure>();
    public DbSet<DisputeCode> DisputeCodes => Set<DisputeCode>();
    public DbSet<DisputeDetail> DisputeDetails => Set<DisputeDetail>();
    public DbSet<RemittanceDetailSummary> RemittanceSummaries => Set<RemittanceDetailSummary>();
    public DbSet<RemittanceDetail> RemittanceDetails => Set<RemittanceDetail>();

    protected override void OnModelCreating(ModelBuilder b)
    {
        b.HasDefaultSchema(Schema);
        b.Ignore<Acknowledgement>();
        b.Ignore<DisputeNotificationFile>();
        b.Ignore<OutstandingInvoiceFile>();
        b.Ignore<ReconciliationProductMapping>();
        b.Ignore<RemittanceFile>();
        b.Ignore<InvoiceCheckList>();
        b.Ignore<ReconciliationResult>();
        b.Entity<TaldazaFile>().HasKey(x => x.FileId);
        b.Entity<InvoiceLineItem>().HasKey(x => x.InvoiceLineId);
        b.Entity<RemittanceDetailSummary>().HasKey(x => x.RemittanceSummaryId);
        b.Entity<UnitOfMeasure>().HasKey(x => x.UomId);
        b.Entity<DisputeCode>().Property(x => x.DisputeCodeId).ValueGeneratedNever();
        b.Entity<DisputeCode>().HasData(DisputeCodes_);

        // Text the records leave unset is declared as non-nullable strings in the model.
        foreach (var property in b.Model.GetEntityTypes().SelectMany(e => e.GetProperties()))
        {
            if (property.ClrType == typeof(string) && !property.IsKey())
                property.IsNullable = true;
        }
    }

    /// <summary>
    /// The reasons a line item is disputed for (codes of at most four characters, as the bulk and
    /// whole-invoice disputes take them).
    /// </summary>
    private static readonly DisputeCode[] DisputeCodes_ =
    [
        new() { DisputeCodeId = 1, Code = "TARF", Name = "Incorrect tariff", Description = "The network tariff charged is not the site's tariff", Category = eDisputeCodeCategory.Tariff, Priority = 1 },
        new() { DisputeCodeId = 2, Code = "RATE", Name = "Incorrect rate", Description = "The rate differs from the published network rate", Category = eDisputeCodeCategory.Tariff, Priority = 2 },
        new() { DisputeCodeId = 3, Code = "QNTY", Name = "Incorrect quantity", Description = "The quantity differs from the metered or billed quantity", Category = eDisputeCodeCategory.Quantity, Priority = 3 },
        new() { DisputeCodeId = 4, Code = "PERD", Name = "Incorrect period", Description = "The charge period overlaps a period already charged", Category = eDisputeCodeCategory.Quantity, Priority = 4 },
        new() { DisputeCodeId = 5, Code = "NMIR", Name = "Not our customer", Description = "The NMI was not with the retailer for the period", Category = eDisputeCodeCategory.Configuration, Priority = 5 },
        new() { DisputeCodeId = 6, Code = "DUPL", Name = "Duplicate charge", Description = "The charge was invoiced before", Category = eDisputeCodeCategory.Other, Priority = 6 },
        new() { DisputeCodeId = 7, Code = "OTHR", Name = "Other", Description = "Other reason, see the comment", Category = eDisputeCodeCategory.Other, Priority = 9 },
    ];
}

/// <summary>
/// Makes the schema "taldaza" and its tables at start when the database has none yet.
/// </summary>
public class TaldazaSchema(IServiceProvider services) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        using var scope = services.CreateScope();
        var repo = scope.ServiceProvider.GetRequiredService<TaldazaRepo>();
        var exists = await repo.Database
            .SqlQuery<bool>($"SELECT EXISTS (SELECT 1 FROM information_schema.schemata WHERE schema_name = {TaldazaRepo.Schema}) AS \"Value\"")
            .SingleAsync(cancellationToken);
        if (!exists)
            await repo.GetService<IRelationalDatabaseCreator>().CreateTablesAsync(cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
