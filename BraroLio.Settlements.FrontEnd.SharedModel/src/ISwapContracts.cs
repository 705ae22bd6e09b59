using System;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BraroLio.Common.Models;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

/// <summary>
/// Swap contract lookup and resync against the server.
/// </summary>
public interface ISwapContracts
{
    /// <summary>
    /// Query the list of contracts. Can specify search items or complex requests for contracts that match specific criteria
    /// </summary>
    /// <param name="queryRequest"></param>
    /// <returns></returns>
    Task<QueryResult<ContractItemDto>> ListAsync(ContractQueryDto queryRequest);

    /// <summary>
    /// Will request a complete update on all contracts for the specified date date.
    /// can specify to force a refresh (remove all contracts and attributes for that date)
    /// </summary>
    /// <param name="date">Which day to load all contract for</param>
    /// <param name="force">Force removal and reload of contracts for that date</param>
    /// <returns></returns>
    Task SyncContracts(DateTime date, bool force = false);

    /// <summary>
    /// This method is design to download a specific contracts date and update, add or remove
    /// against any existing data found on the server.
    /// </summary>
    /// <param name="contractName"></param>
    /// <param name="date"></param>
    /// <param name="force"></param>
    /// <returns></returns>
    Task<ContractDataDto?> SyncContract(string contractName, DateTime date, bool force = false);
}
