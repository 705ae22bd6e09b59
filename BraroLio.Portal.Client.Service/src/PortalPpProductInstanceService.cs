/*
 * Wraps one product id and issues every call for that product against "api/core/Product/{id}". The
 * methods read, replace, delete or suspend the product, and nothing is cached between calls.
 */
using Common.Exceptions;
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpProductInstanceService : IPpProductInstance
    {
        private IHttpClientService _httpClient;
        private int _productId;

        public PortalPpProductInstanceService(IHttpClientService httpClient, int productId)
        {
            _httpClient = httpClient;
            _productId = productId;
        }

        public async Task<PpProductDataDto> DataAsync()
        {
            return await _httpClient.GetAsync<PpProductDataDto>($"api/core/Product/{_productId}");
        }
        public async Task<PpProductDataDto> UpdateAsync(PpProductUpdateDto item)
        {
            return await _httpClient.PutAsync<PpProductUpdateDto, PpProductDataDto>(
                $"api/core/Product/{_productId}",
                item);
        }

        /// <summary>
        /// The client's task is returned without awaiting it, so exceptions surface when the caller
        /// awaits.
        /// </summary>
        public Task DeleteAsync()
        {
            return _httpClient.DeleteAsync($"api/core/Product/{_productId}");
        }

        /// <summary>
        /// The flag is sent as the whole PUT body to the suspend sub-path. The reply is read back
        /// as the product's data after the change.
        /// </summary>
        public async Task<PpProductDataDto> SuspendProductAsync(bool isSuspend)
        {
            return await _httpClient.PutAsync<bool, PpProductDataDto>(
                $"/api/core/Product/{_productId}/suspend",
                isSuspend
            );
        }
    }
}
