/*
 * Reads address data from routes under /api/core rather than from an org-scoped route, offering a
 * filtered list and a single lookup by term.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

internal class PortalAddress : IAddress
{
    private readonly IHttpClientService _httpClient;

    public PortalAddress(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<QueryResult<AddressItemDto>> ListAsync(AddressQueryDto queryRequest)
    {
        // A null query object, or a null result from ReadQueryRequest, leaves queryString null,
        // which interpolates as empty, so the bare list route is called.
        var queryString = queryRequest?.ReadQueryRequest()?.ToQueryString();
        return await _httpClient.GetAsync<QueryResult<AddressItemDto>>($"/api/core/Address{queryString}");
    }

    /// <summary>
    /// For example, the term "A B/C" escapes to "A%20B%2FC" and then becomes "A%20B/C".
    /// </summary>
    public async Task<AddressDataDto> GetAddress(string addressTerm)
    {
        // The address term is encoded; its slashes stay, as the route's catch-all takes them.
        return await _httpClient.GetAsync<AddressDataDto>($"/api/core/Address/{Uri.EscapeDataString(addressTerm).Replace("%2F", "/")}");
    }
}
