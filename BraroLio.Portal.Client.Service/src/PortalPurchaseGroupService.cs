/*
 * Client for an organisation's purchase groups over HTTP. Indexers hand out per-group instance
 * clients, and ListAsync turns a query DTO, including its id list, into a GET against the
 * org-scoped PurchaseGroup route. Both use the _httpClient and _orgCode kept by the base class.
 */
using Common.Interfaces;
using Microsoft.AspNetCore.Http;
using System.Net.Http;
using System.Runtime.CompilerServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPurchaseGroupService : ClientEntityService<PurchaseGroupDataDto, PurchaseGroupCreateDto, 
        PurchaseGroupCreateDtoValidator, PurchaseGroupUpdateDto, PurchaseGroupUpdateDtoValidator, 
        PurchaseGroupQueryDto, PurchaseGroupQueryRequestValidator, PurchaseGroupItemDto>,
        IPurchaseGroup
    {
        public PortalPurchaseGroupService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }
        /// <summary>
        /// Each access builds a new instance client bound to the group name; nothing is cached.
        /// </summary>
        public IPurchaseGroupInstance this[string name] => new PortalPurchaseGroupInstanceService(_httpClient, _orgCode, name);
        /// <summary>
        /// Same as the name indexer, but binds the instance client to a numeric id.
        /// </summary>
        public IPurchaseGroupInstance this[int id] => new PortalPurchaseGroupInstanceService(_httpClient, _orgCode, id);

        public override string EntityName => "purchaseGroup";
        public override async Task<QueryResult<PurchaseGroupItemDto>> ListAsync(PurchaseGroupQueryDto? queryRequest)
        {
            // Null when no request is given, which leaves the URL with no query string.
            var query = queryRequest?.ReadQueryRequest();
            // The id list is added by hand, one indexed key per element.
            if (queryRequest?.PurchaseGroupIdList is not null)
            {
                for (int i = 0; i < queryRequest.PurchaseGroupIdList.Length; i++)
                {
                    // Example: ids [5, 9] add PurchaseGroupIdList[0]=5 and
                    // PurchaseGroupIdList[1]=9.
                    query?.TryAddQuery($"PurchaseGroupIdList[{i}]", queryRequest.PurchaseGroupIdList[i].ToString());
                }
            }
            // ToQueryString supplies its own leading separator, so it is appended directly after
            // the route.
            return await _httpClient.GetAsync<QueryResult<PurchaseGroupItemDto>>($"/api/org/{_orgCode}/PurchaseGroup{query?.ToQueryString()}");
        }
    }
}
