/*
 * Client for purchase swaps within one organisation. It creates swaps under that org's path and
 * returns instance objects that carry the same org code plus a swap id for calls on a single swap.
 */
using System;
using Common.Exceptions;
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpPurchaseSwapService : ClientEntityService<PurchaseSwapDataDto, PurchaseSwapCreateDto, PurchaseSwapCreateDtoValidator, PurchaseSwapUpdateDto, PurchaseSwapUpdateDtoValidator, PurchaseSwapQueryDto, PurchaseSwapQueryDtoValidator, PurchaseSwapItemDto>, IPurchaseSwap
    {
        /// <summary>
        /// The org code is handed to the base constructor, and the URLs here read it back as
        /// _orgCode.
        /// </summary>
        public PortalPpPurchaseSwapService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {

        }

        public override string EntityName => "purchaseswap";

        public IPurchaseSwapInstance this[string name] => throw new NotImplementedException();

        /// <summary>
        /// The instance gets this service's client and org code, so its requests stay under the
        /// same organisation.
        /// </summary>
        public IPurchaseSwapInstance this[int id] => new PortalPpPurchaseSwapInstanceService(_httpClient, _orgCode, id);

        /// <summary>
        /// Posts to "/api/org/{org}/PurchaseSwap" and returns the created swap's data.
        /// </summary>
        public override async Task<PurchaseSwapDataDto> CreateAsync(PurchaseSwapCreateDto item)
        {
            return await _httpClient.PostAsync<PurchaseSwapCreateDto, PurchaseSwapDataDto>(
                $"/api/org/{_orgCode}/PurchaseSwap",
                item);
        }
    }
}
