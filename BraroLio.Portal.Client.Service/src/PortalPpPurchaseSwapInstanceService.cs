/*
 * Holds one purchase swap reference, made of an org code and a swap id. Calls are built under
 * "/api/org/{org}/PurchaseSwap/{id}", so requests are scoped to both the organisation and the
 * swap. Delete and period-factor creation send requests from these stored values.
 */
using System;
using Common.Exceptions;
using Common.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpPurchaseSwapInstanceService : IPurchaseSwapInstance
    {
        private IHttpClientService _httpClient;
        /// <summary>
        /// Goes into the URL path, so a request reaches a different organisation's swap only if a
        /// different code is passed here.
        /// </summary>
        private string _orgCode;
        private int _purchaseSwapId;

        public PortalPpPurchaseSwapInstanceService(IHttpClientService httpClient, string orgCode, int purchaseSwapId)
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
            _purchaseSwapId = purchaseSwapId;
        }

        public Task<PurchaseSwapDataDto> DataAsync()
        {
            throw new NotImplementedException();
        }

        public Task<PurchaseSwapDataDto> UpdateAsync(PurchaseSwapUpdateDto item)
        {
            throw new NotImplementedException();
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync($"/api/org/{_orgCode}/PurchaseSwap/{_purchaseSwapId}");
        }

        public Task<List<PurchaseSwapPeriodFactorDto>> GetPurchaseSwapPeriodFactorsAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Posts the new factor to the swap's "factor" sub-path and returns the created factor as
        /// the server sends it. For org "acme" and id 5, the URL is
        /// "/api/org/acme/PurchaseSwap/5/factor".
        /// </summary>
        public async Task<PurchaseSwapPeriodFactorDto> CreatePurchaseSwapPeriodFactorAsync(CreatePurchaseSwapPeriodFactorDto item)
        {
            return await _httpClient.PostAsync<CreatePurchaseSwapPeriodFactorDto, PurchaseSwapPeriodFactorDto>(
                $"/api/org/{_orgCode}/PurchaseSwap/{_purchaseSwapId}/factor",
                item);
        }

        public Task<bool> UpdatePurchaseSwapPeriodFactorAsync(List<PurchaseSwapPeriodFactorDto> input)
        {
            throw new NotImplementedException();
        }
    }
}
