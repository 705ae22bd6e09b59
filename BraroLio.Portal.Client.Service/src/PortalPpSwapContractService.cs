/*
 * Client for swap contracts within one organisation. It lists them page by page from that org's
 * "SwapContract" path, using the query DTO's paging values as the query string.
 */
using System;
using Common.Exceptions;
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using static BraroLio.Portal.Model.Interface.ProgressivePurchasing.ISwapContract;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpSwapContractService : ClientEntityService<SwapContractDataDto, SwapContractUpdateDto, SwapContractUpdateDtoValidator, SwapContractUpdateDto, SwapContractUpdateDtoValidator, SwapContractQueryDto, SwapContractQueryDtoValidator, SwapContractItemDto>, ISwapContract
    {
        public PortalPpSwapContractService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {

        }

        public override string EntityName => "SwapContract";

        public ISwapContractInstance this[string name] => throw new NotImplementedException();

        public ISwapContractInstance this[int id] => throw new NotImplementedException();

        public override async Task<QueryResult<SwapContractItemDto>> ListAsync(SwapContractQueryDto queryRequest)
        {
            // A null queryRequest leaves pageParameter null. The URL then has no query string, and
            // the server's default paging applies.
            var pageParameter = queryRequest?.ReadQueryRequest();

            // For org "acme", the URL looks like "/api/org/acme/SwapContract" followed by whatever
            // the page parameter's query string produces.
            return await _httpClient.GetAsync<QueryResult<SwapContractItemDto>>(
                $"/api/org/{_orgCode}/SwapContract{pageParameter?.ToQueryString()}"
            );
        }
    }
}
