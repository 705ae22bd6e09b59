/*
 * Client for product entities in the "core" area. It creates products, lists them page by page
 * over HTTP, and returns a separate instance object for each integer product id so that calls on a
 * single product can be made.
 */
using System;
using Common.Exceptions;
using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpProduct : ClientEntityService<PpProductDataDto, PpProductUpdateDto, PpProductCreateDtoValidator, PpProductUpdateDto, PpProductUpdateDtoValidator, PpProductQueryDto, PpProductQueryDtoValidator, PpProductItemDto>, IPpProduct
    {
        public PortalPpProduct(IHttpClientService httpClient) : base(httpClient, "core")
        {

        }

        public IPpProductInstance this[string name] => throw new NotImplementedException();

        /// <summary>
        /// Each access builds a new instance that shares this service's HTTP client and only stores
        /// the id, so no request is sent until a method on it is called.
        /// </summary>
        public IPpProductInstance this[int id] => new PortalPpProductInstanceService(_httpClient, id);

        public override string EntityName => "product";

        public override async Task<PpProductDataDto> CreateAsync(PpProductUpdateDto item)
        {
            return await _httpClient.PostAsync<PpProductUpdateDto, PpProductDataDto>(
                "/api/core/Product",
                item);
        }

        public override async Task<QueryResult<PpProductItemDto>> ListAsync(PpProductQueryDto queryRequest)
        {
            // When queryRequest is null, pageParameter is null and the query string is skipped, so
            // the request goes to the bare "/api/core/Product".
            var pageParameter = queryRequest?.ReadQueryRequest();

            return await _httpClient.GetAsync<QueryResult<PpProductItemDto>>(
                $"/api/core/Product{pageParameter?.ToQueryString()}"
                );
        }
    }
}
