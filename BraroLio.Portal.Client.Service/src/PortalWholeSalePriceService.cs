/*
 * Gives client-side access to wholesale price data. It is built on the generic entity service with
 * the wholesale price DTO, query and validator types, and uses the HTTP client and organisation
 * code that the base constructor receives.
 */
using System.Net.Http.Json;

using Common.Interfaces;

using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

/// <summary>
/// Client implementation of the wholesale price service.
/// </summary>
internal class PortalWholeSalePriceService : ClientEntityService<
WholeSalePriceDataDto,
WholeSalePriceCreateDto,
WholeSalePriceCreateValidator,
WholeSalePriceCreateDto,
WholeSalePriceCreateValidator,
WholeSalePriceQueryDto,
WholeSalePriceQueryRequestValidator,
WholeSalePriceItemDto>, IWholeSalePrice
{
    #region Constructors

    /// <summary>
    /// Client wholesale price service constructor.
    /// </summary>
    /// <param name="httpClient"></param>
    /// <param name="orgCode"></param>
    public PortalWholeSalePriceService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }


    #endregion

    #region Methods

    public IWholeSalePriceInstance this[string name]
    {
        get => throw new NotImplementedException();
    }

    public IWholeSalePriceInstance this[int id]
    {
        // Each access builds a new instance service from the same HTTP client and organisation
        // code.
        get => new PortalWholeSalePriceInstanceService(_httpClient, _orgCode);
    }

    #endregion

    #region Properties

    public override string EntityName => "wholesaleprice";



    #endregion
    public Task<WholeSalePriceDataDto> CreateAsync(WholeSalePriceUpdateDto item)
    {
        throw new NotImplementedException();
    }

    public async Task<QueryResult<WholeSalePriceItemDto>> GetWholesalePricesAsync()
    {
        // Fetches current prices with a GET to the market endpoint and returns the deserialized
        // query result unchanged.
        var response = await _httpClient.GetAsync<QueryResult<WholeSalePriceItemDto>>($"api/Market/currentPrices");
        return response;
    }
}
