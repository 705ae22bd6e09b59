/*
 * Sends the contract list query and the contract sync requests of one organisation's settlement
 * API through the shared HTTP client service. Both sync calls put the date and the force flag in
 * the query string.
 */
using System.Globalization;
using Common.Interfaces;
using BraroLio.Common.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.ClientService;

/// <summary>
/// Swap contract calls of the settlement client, under "{settlement api}/contract".
/// </summary>
public class SettlementSwapContractsClient : ISwapContracts
{
    private readonly IHttpClientService _httpClient;
    private readonly string _settlementApi;

    public SettlementSwapContractsClient(IHttpClientService httpClient, string settlementApi)
    {
        _httpClient = httpClient;
        _settlementApi = settlementApi;
    }

    public string Api => _settlementApi + "/contract";

    /// <summary>
    /// Formats the date in the round-trip "o" pattern with invariant culture and then escapes it.
    /// This keeps the exact time, its fraction of seconds and any offset, with the colons escaped
    /// as %3A.
    /// </summary>
    private static string Date(DateTime date) => Uri.EscapeDataString(date.ToString("o", CultureInfo.InvariantCulture));

    /// <summary>
    /// The query goes as a body; a null query falls back to the defaults.
    /// </summary>
    public async Task<QueryResult<ContractItemDto>> ListAsync(ContractQueryDto queryRequest)
    {
        queryRequest ??= new ContractQueryDto();
        return await _httpClient.PostAsync<ContractQueryDto, QueryResult<ContractItemDto>>(Api + "/query", queryRequest);
    }

    /// <summary>
    /// force is written by bool.ToString, so the query carries True or False.
    /// </summary>
    public async Task SyncContracts(DateTime date, bool force = false)
    {
        await _httpClient.PostAsync($"{Api}/sync?date={Date(date)}&force={force}");
    }

    /// <summary>
    /// The contract name is escaped as one path segment, and the answer may be null.
    /// </summary>
    public async Task<ContractDataDto?> SyncContract(string contractName, DateTime date, bool force = false)
    {
        return await _httpClient.PostAsync<ContractDataDto?>(
            $"{Api}/{SettlementWebClient.Segment(contractName)}/sync?date={Date(date)}&force={force}");
    }
}
