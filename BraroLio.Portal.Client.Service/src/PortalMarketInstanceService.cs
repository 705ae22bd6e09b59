/*
 * Reads and updates a single market addressed by its code, issuing GET and PUT requests on the
 * core market path through the injected HTTP client service.
 */
using Common.Exceptions;
using Common.Interfaces;
using FluentValidation;
using System.Threading.Tasks;
using System;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalMarketInstanceService : IMarketInstance
{
    private readonly IHttpClientService _httpClient;
    /// <summary>
    /// The empty-string initializer is always replaced by whatever the constructor receives, and
    /// that value goes into the path as given.
    /// </summary>
    private readonly string _marketCode = string.Empty;

    public PortalMarketInstanceService(IHttpClientService httpClient, string marketCode)
    {
        _httpClient = httpClient;
        _marketCode = marketCode;
    }

    public async Task<MarketDataDto> DataAsync()
    {
        try
        {
            return await _httpClient.GetAsync<MarketDataDto>($"api/core/market/{_marketCode}");
        }
        catch (Exception e)
        {
            // A failed read writes the exception message to the console, then rethrows the same
            // exception with its stack trace intact, so callers still see the failure.
            Console.WriteLine(e.Message);
            throw;
        }
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public async Task<MarketDataDto> UpdateAsync(MarketDataUpdateDto item)
    {
        return await _httpClient.PutAsync<MarketDataUpdateDto, MarketDataDto>(
            $"api/core/market/{_marketCode}", item);
    }
}
