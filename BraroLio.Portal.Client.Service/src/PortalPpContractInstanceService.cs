/*
 * Addresses one purchase contract of an org by a string number, and every method targets
 * api/org/{org}/PurchaseContract/{number}. DataAsync and GetById both send the same GET,
 * UpdateAsync sends a PUT that returns the updated contract, and DeleteAsync sends a DELETE.
 */
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using Common.Interfaces;
using Common.Models;
using Common.Exceptions;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpContractInstanceService : IPurchaseContractInstance
    {
        private readonly IHttpClientService _httpClient;
        private readonly string _orgCode;
        /// <summary>
        /// Holds either a contract number passed as text or an int id converted by
        /// PortalPpContractService's indexer, and it is placed in the URL unchanged.
        /// </summary>
        private readonly string _contractIdString;
        public PortalPpContractInstanceService(
            IHttpClientService httpClient,
            string orgCode,
            string contractNumber
            )
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
            _contractIdString = contractNumber;
        }

        public async Task<PurchaseContractDataDto> DataAsync()
        {
            var url = $"api/org/{_orgCode}/PurchaseContract/{_contractIdString}";
            return await _httpClient.GetAsync<PurchaseContractDataDto>(url);
        }

        public async Task<PurchaseContractDataDto> GetById()
        {
            var url = $"api/org/{_orgCode}/PurchaseContract/{_contractIdString}";
            return await _httpClient.GetAsync<PurchaseContractDataDto>(url);
        }

        public async Task<PurchaseContractDataDto> UpdateAsync(PurchaseContractUpdateDto item)
        {
            var url = $"api/org/{_orgCode}/PurchaseContract/{_contractIdString}";
            return await _httpClient.PutAsync<PurchaseContractUpdateDto, PurchaseContractDataDto>(url, item);
        }
        /// <summary>
        /// The client's task is returned without an await, so the caller awaits the DELETE itself
        /// and sees its completion or failure directly.
        /// </summary>
        public Task DeleteAsync()
        {
            var url = $"api/org/{_orgCode}/PurchaseContract/{_contractIdString}";
            return _httpClient.DeleteAsync(url);
        }
    }
}
