/*
 * Serves an org's purchase contracts. It overrides create and list to call
 * /api/org/{org}/PurchaseContract directly, adds a product listing under that route, and gives
 * both indexers the same instance type. The int indexer turns the id into text, so this[42] and
 * this["42"] address the same contract URL.
 */
using System;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using Common.Interfaces;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Common.Extensions;
using System.Threading.Tasks;
using Common.Models;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpContractService : ClientEntityService<
        PurchaseContractDataDto, PurchaseContractCreateDto, PurchaseContractCreateDtoValidator,
        PurchaseContractUpdateDto, PurchaseContractUpdateDtoValidator,
        PurchaseContractQueryDto, PurchaseContractQueryDtoValidator, PurchaseContractItemDto
        >, Model.Interface.ProgressivePurchasing.IPurchaseContract
    {
        public PortalPpContractService(
            IHttpClientService httpClient, 
            string orgCode) : base(httpClient, orgCode)
        {
        }

        public IPurchaseContractInstance this[int id]
        {
            get
            {
                // There is no range check on id, unlike the payment instance, so 0 or a negative
                // id reaches the URL as text.
                return new PortalPpContractInstanceService(_httpClient, _orgCode, id.ToString());
            }
        }

        public IPurchaseContractInstance this[string name] 
        { 
            get 
            {
                return new PortalPpContractInstanceService(_httpClient, _orgCode, name);
            }
        }

        public override string EntityName => "purchaseContract";

        public override async Task<PurchaseContractDataDto> CreateAsync(PurchaseContractCreateDto item)
        {
            // POST with the create dto, reading the response body as the full
            // PurchaseContractDataDto.
            return await _httpClient.PostAsync<PurchaseContractCreateDto, PurchaseContractDataDto>($"/api/org/{_orgCode}/PurchaseContract", item);
        }

        public override async Task<QueryResult<PurchaseContractItemDto>> ListAsync(PurchaseContractQueryDto queryRequest)
        {
            // A null request gives an empty query, so the GET lists contracts without filters.
            var builder = queryRequest?.ReadQueryRequest();
            var query = builder?.ToQueryString();
            var url = $"/api/org/{_orgCode}/PurchaseContract{query}";
            return await _httpClient.GetAsync<QueryResult<PurchaseContractItemDto>>(url);
        }

        public async Task<QueryResult<PpProductItemDto>> ListProductsAsync(PpProductQueryDto queryRequest)
        {
            var builder = queryRequest?.ReadQueryRequest();
            var query = builder?.ToQueryString();
            // The Products segment sits under PurchaseContract, so this call returns
            // PpProductItemDto rows rather than contracts.
            var url = $"/api/org/{_orgCode}/PurchaseContract/Products{query}";
            return await _httpClient.GetAsync<QueryResult<PpProductItemDto>>(url);
        }
    }
}
