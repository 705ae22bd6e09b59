// STAND-IN: replaces the market settlement service that the Settlements screens (Settlements.FrontEnd) reach through
// SettlementWebClient at api/org/{org}/settlement. Its store is a schema of its own ("market_settlement")
// in the server's PostgreSQL database, made at start; no screen creates participants, cases, charges,
// finance rows or exports, so a person fills those tables (see the README). It answers only the
// members the screens call, from what it holds and is sent.
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Settlements.Model;
using BraroLio.Settlements.Model.Entities;
using ExportDetailRow = BraroLio.Settlements.Model.Entities.ExportDetail;

namespace BraroLio.Stubs.Settlements;

public static class SettlementsServiceCollectionExtensions
{
    /// <summary>
    /// The store on the server's database (ConnectionStrings:Core), its creation at start, the
    /// tolerance the checks use (Settlements:Tolerance) and the stand-in's controllers.
    /// </summary>
    public static IServiceCollection AddSettlementsStandIn(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContext<SettlementStore>(o => o.UseNpgsql(config.GetConnectionString("Core")));
        services.AddHostedService<SettlementStoreCreator>();
        services.AddSingleton(config.GetSection("Settlements:Tolerance").Get<SettlementOptionModel>()
                              ?? new SettlementOptionModel(100, 1000, 1m));
        services.AddControllers().AddApplicationPart(typeof(SettlementStore).Assembly);
        return services;
    }
}

public class SettlementStore(DbContextOptions<SettlementStore> options) : DbContext(options)
{
    public const string Schema = "market_settlement";

    static SettlementStore()
    {
        // As the portal's CoreRepo: dates are kept as they are given ("timestamp without time zone").
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
    }

    public DbSet<Participant> Participants => Set<Participant>();
    public DbSet<OrgOption> OrgOptions => Set<OrgOption>();
    public DbSet<CaseDataDto> Cases => Set<CaseDataDto>();
    public DbSet<CaseTniTotalDto> CaseTniTotals => Set<CaseTniTotalDto>();
    public DbSet<Charge> Charges => Set<Charge>();
    public DbSet<CaseFinanceDetails> CaseFinanceDetails => Set<CaseFinanceDetails>();
    public DbSet<CaseCheck> CaseChecks => Set<CaseCheck>();
    public DbSet<CaseCheckResult> CaseCheckResults => Set<CaseCheckResult>();
    public DbSet<CaseFileUpload> CaseFileUploads => Set<CaseFileUpload>();
    public DbSet<ExportFile> ExportFiles => Set<ExportFile>();
    public DbSet<ParticipantExportFile> ParticipantExportFiles => Set<ParticipantExportFile>();
    public DbSet<ExportDetailRow> ExportDetails => Set<ExportDetailRow>();
    public DbSet<ContractItemDto> Contracts => Set<ContractItemDto>();

    protected override void OnModelCreating(ModelBuilder b)
    {
        b.HasDefaultSchema(Schema);
        b.Entity<CaseDataDto>(e =>
        {
            e.HasKey(x => x.CaseId);
            e.Ignore(x => x.Calendar);
            e.Ignore(x => x.Participant);
            e.Ignore(x => x.Rev1SettlementCase);
            e.Ignore(x => x.Rev2SettlementCase);
            e.Ignore(x => x.InverseRev1SettlementCase);
            e.Ignore(x => x.InverseRev2SettlementCase);
        });
        b.Entity<CaseTniTotalDto>(e =>
        {
            e.Property<int>("CaseTniTotalId");
            e.HasKey("CaseTniTotalId");
        });
        b.Entity<CaseFileUpload>().HasKey(x => x.FileId);
        b.Entity<ExportFile>().HasKey(x => x.FileId);
        b.Entity<ParticipantExportFile>().HasKey(x => new { x.ParticipantId, x.ExportName });
        b.Entity<ContractItemDto>().HasKey(x => x.ContractId);

        // A person fills these tables with SQL: every column but the keys may be left out (zero,
        // false, empty text; dates: the time of the insert).
        foreach (var property in b.Model.GetEntityTypes().SelectMany(t => t.GetProperties()))
        {
            if (property.IsKey() || property.IsNullable) continue;
            if (property.ClrType == typeof(DateTime)) property.SetDefaultValueSql("now()");
            else property.SetDefaultValue(property.ClrType == typeof(string) ? string.Empty : Activator.CreateInstance(property.ClrType));
        }
    }
}

/// <summary>
/// A check run on every case; the checks <see cref="CaseChecks"/> computes are made with the schema.
/// </summary>
public class CaseCheck
{
    public int CaseCheckId { get; set; }
    public decimal DisplayOrder { get; set; }
    public string GroupName { get; set; } = string.Empty;
    public string CheckCode { get; set; } = string.Empty;
    public string CheckDescription { get; set; } = string.Empty;
    public string CheckType { get; set; } = string.Empty;
}

/// <summary>
/// One run of a check on a case; a case's latest result per check is the one shown.
/// </summary>
public class CaseCheckResult
{
    public int CaseCheckResultId { get; set; }
    public int CaseId { get; set; }
    public int CaseCheckId { get; set; }
    public string Outcome { get; set; } = string.Empty;
    public decimal? SourceValue { get; set; }
    public decimal? TargetValue { get; set; }
    public string? Unit { get; set; }
    public decimal? Diff { get; set; }
    public decimal? PercentDiff { get; set; }
    public DateTime LastCheckUtc { get; set; }
    public string? Notes { get; set; }
}

/// <summary>
/// Makes the store's schema in the server's database at start when it is not there yet (the
/// portal's own tables are already there, so EnsureCreated would not), with the checks it runs.
/// </summary>
public class SettlementStoreCreator(IServiceProvider services) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        using var scope = services.CreateScope();
        var store = scope.ServiceProvider.GetRequiredService<SettlementStore>();
        var exists = await store.Database
            .SqlQuery<bool>($"SELECT EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = {SettlementStore.Schema}) AS \"Value\"")
            .SingleAsync(cancellationToken);
        if (exists) return;
        await store.Database.GetService<IRelationalDatabaseCreator>().CreateTablesAsync(cancellationToken);
        store.CaseChecks.AddRange(CaseChecks.Definitions);
        await store.SaveChangesAsync(cancellationToken);
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}

/// <summary>
/// What the stand-in's controllers share: the store, the org's participants and cases, and JSON
/// bodies read as the client writes them (enums by name).
/// </summary>
[ApiController]
[Microsoft.AspNetCore.Authorization.Authorize]
public abstract class SettlementControllerBase(SettlementStore store) : ControllerBase
{
    protected SettlementStore Store => store;

    protected async Task<T> Body<T>() =>
        await Request.ReadFromJsonAsync<T>(BraroLio.Common.Extensions.JsonExtensions.DefaultJsonOption)
        ?? throw new ArgumentException("A request body is required.");

    protected async Task<Participant> ParticipantAsync(string org, string participantCode) =>
        await store.Participants.AsNoTracking()
            .FirstOrDefaultAsync(x => x.OrgCode == org && x.ParticipantCode!.ToUpper() == participantCode.ToUpper())
        ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Participant {participantCode} not found for {org}");

    protected IQueryable<CaseDataDto> OrgCases(string org) =>
        store.Cases.Where(c => store.Participants.Any(p => p.ParticipantId == c.ParticipantId && p.OrgCode == org));

    protected async Task<CaseDataDto> CaseAsync(string org, int caseId) =>
        await OrgCases(org).FirstOrDefaultAsync(x => x.CaseId == caseId)
        ?? throw new BraroLio.Common.Exceptions.AlsalioNotFoundException($"Case {caseId} not found for {org}");
}
