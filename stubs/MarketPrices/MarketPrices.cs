// STAND-IN: the market's database (IEmms), which is outside this program. It answers the regional
// trading prices (GetTradingPriceData) from the PostgreSQL table market.trading_price (settlement_date,
// run_no, region_id, period_id, rrp, last_changed) in the database of the setting
// ConnectionStrings:Market (empty: the portal's own, ConnectionStrings:Core). The server creates the
// table at start; a person puts the prices in with SQL. Members the portal never calls are not supported.
using System.Data;
using System.Data.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Npgsql;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Stubs.MarketPrices;

public static class MarketPricesServiceCollectionExtensions
{
    public static IServiceCollection AddMarketPrices(this IServiceCollection services, IConfiguration config)
    {
        var connection = config.GetConnectionString("Market");
        if (string.IsNullOrWhiteSpace(connection)) connection = config.GetConnectionString("Core")!;
        services.AddScoped<IEmms>(_ => new MarketPricesDb(connection));
        return services;
    }
}

public class MarketPricesDb(string connection) : IEmms
{
    /// <summary>
    /// Creates the schema "market" and its trading_price table when they are not there yet.
    /// </summary>
    public void EnsureCreated()
    {
        using var db = new NpgsqlConnection(connection);
        db.Open();
        using var command = new NpgsqlCommand("""
            CREATE SCHEMA IF NOT EXISTS market;
            CREATE TABLE IF NOT EXISTS market.trading_price (
                settlement_date timestamp without time zone NOT NULL,
                run_no numeric NOT NULL DEFAULT 1,
                region_id text NOT NULL,
                period_id numeric NOT NULL DEFAULT 0,
                rrp numeric,
                last_changed timestamp without time zone NOT NULL DEFAULT localtimestamp,
                PRIMARY KEY (settlement_date, run_no, region_id, period_id));
            """, db);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// The trading prices from the settlement date on, named as TradingPrice's members.
    /// </summary>
    public DbDataReader GetTradingPriceData(DateTime settlementDate)
    {
        var db = new NpgsqlConnection(connection);
        db.Open();
        var command = new NpgsqlCommand("""
            SELECT settlement_date AS "SettlementDate", run_no AS "RunNo", region_id AS "RegionId",
                   period_id AS "PeriodId", rrp AS "RRP", last_changed AS "LastChanged"
            FROM market.trading_price WHERE settlement_date >= @date ORDER BY settlement_date, run_no
            """, db);
        command.Parameters.AddWithValue("date", NpgsqlTypes.NpgsqlDbType.Timestamp, settlementDate);
        return command.ExecuteReader(CommandBehavior.CloseConnection);
    }

    public void Dispose() { }

    public DbDataReader GetBillingCalendar(DateTime fromLastUpdated, ILogger? logger = null) => throw new NotSupportedException();
    public DbDataReader GetBillingDayTrk(DateTime fromLastUpdated) => throw new NotSupportedException();
    public List<RrpDailySummary> GetRrpDailySummary() => throw new NotSupportedException();
    public DbDataReader GetTransmissionLossFactor(DateTime fromLastUpdated) => throw new NotSupportedException();
    public DbDataReader GetBillingRunTrk(DateTime fromLastUpdated, ILogger? logger = null) => throw new NotSupportedException();
    public DbDataReader GetDayTrk(DateTime fromLastUpdated) => throw new NotSupportedException();
    public DbDataReader GetSetLocalAreaEnergy(DateTime fromLastUpdated) => throw new NotSupportedException();
    public DbDataReader GetSetLocalAreaTni(DateTime fromLastUpdated) => throw new NotSupportedException();
    public DbDataReader GetGstTransactionType(DateTime fromLastUpdated) => throw new NotSupportedException();
    public DbConnection GetConnectionInfo() => throw new NotSupportedException();
    public List<CpDataTotal> GetCpDataTotals() => throw new NotSupportedException();
    public List<CpDataTotal> GetCpSmallGenDataTotals() => throw new NotSupportedException();
    public DbDataReader GetSetCpData(DbConnection dbConnection, DateTime settlementDate, int versionNo) => throw new NotSupportedException();
    public DbDataReader GetSetSmallGenData(DbConnection dbConnection, DateTime settlementDate, int versionNo) => throw new NotSupportedException();
}
