/*
 * Client wrapper for wholesale prices whose one working call fetches the current market prices.
 */
using Common.Interface;
using FluentValidation;
using System;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;
public class PortalWholeSalePriceInstanceService : IWholeSalePriceInstance
{
    readonly string _orgCode;
    readonly global::Common.Interfaces.IHttpClientService _httpClient;
    public PortalWholeSalePriceInstanceService(global::Common.Interfaces.IHttpClientService httpClient, string orgCode)
    {
        _orgCode = orgCode;
        _httpClient = httpClient;
    }
    public Task<WholeSalePriceDataDto> DataAsync()
    {
        throw new NotImplementedException();
    }

    public Task DeleteAsync()
    {
        throw new NotImplementedException();
    }

    public Task<WholeSalePriceDataDto> UpdateAsync(WholeSalePriceUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<WholeSalePriceItemDto>> GetWholesalePricesAsync()
    {
        // This route has no org segment, so the stored org code plays no part in the request.
        return await _httpClient.GetAsync<QueryResult<WholeSalePriceItemDto>>("api/Market/currentPrices");
    }
}
