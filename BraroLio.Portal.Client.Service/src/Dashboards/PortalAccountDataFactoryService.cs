/*
 * Turns a data-set name into a provider that reads that data set for one account of one org. The
 * indexer matches the key against AccountDataEnum member names and pairs each with the dashboard
 * model type it is read as. Provider then wraps the shared HTTP client, org code and account
 * number into a new PortalAccountData, whose only addition to the generic entity data service is
 * the "account" entity name.
 */
using Common.Interfaces;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.Dashboards;

namespace BraroLio.Portal.Client.Service.Dashboards;

/// <summary>
/// The account's data sets by name (an AccountDataEnum name), each read from
/// "api/org/{org}/account/{account}/data/{name}" as the dashboard model the server returns for it.
/// </summary>
public class PortalAccountDataFactoryService(IHttpClientService httpClient, string orgCode, string accountNumber) : IDataFactory
{
    /// <summary>
    /// Matching is on the exact, case-sensitive member name. For example, "InvoiceHistory" gives a
    /// provider of MonthlyBilledChartData, while "invoicehistory", null or any other key falls to
    /// the last arm and throws AlsalioNotFoundException. Each lookup builds a fresh provider; none
    /// is cached.
    /// </summary>
    public IDataProvider this[string key] => key switch
    {
        nameof(AccountDataEnum.MonthlyTotalsByTou) => Provider<MonthlyConsumptionsChartData>(AccountDataEnum.MonthlyTotalsByTou),
        nameof(AccountDataEnum.DailyTotalsByQualityWithLastYears) => Provider<DailyConsumptionChartData>(AccountDataEnum.DailyTotalsByQualityWithLastYears),
        nameof(AccountDataEnum.InvoiceHistory) => Provider<MonthlyBilledChartData>(AccountDataEnum.InvoiceHistory),
        nameof(AccountDataEnum.InvoiceBreakdown) => Provider<CostBreakdownChartData>(AccountDataEnum.InvoiceBreakdown),
        nameof(AccountDataEnum.RawDailyData) => Provider<DailyMeterReadData>(AccountDataEnum.RawDailyData),
        nameof(AccountDataEnum.RawDetailedData) => Provider<RawMeterReadData>(AccountDataEnum.RawDetailedData),
        _ => throw new AlsalioNotFoundException($"The implementation for the {key} does not exists")
    };

    /// <summary>
    /// The model type and the enum value are chosen together in the indexer and passed on as a
    /// pair. T must derive from BaseDashboardModel.
    /// </summary>
    private IDataProvider Provider<T>(AccountDataEnum dataType) where T : BaseDashboardModel
        => new PortalAccountData<T>(httpClient, orgCode, accountNumber, dataType);
}

/// <summary>
/// One account data set of model type T.
/// </summary>
public class PortalAccountData<T>(IHttpClientService httpClient, string orgCode, string accountNumber, Enum dataType)
    : ClientEntityDataService<T>(httpClient, orgCode, accountNumber, dataType) where T : BaseDashboardModel
{
    public override string EntityName => "account";
}
