using Common.Exceptions;
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// A period is referenced either by code or by id, and each constructor sets only one of them.
    /// </summary>
    public class PortalProductPeriodInstanceService : IPpProductPeriodInstance
    {
        private readonly IHttpClientService _httpClient;
        private readonly string _productPeriodCode;
        /// <summary>
        /// Only the suspend call uses the id (built with the code, it reads the id from the period's
        /// data); the other calls use the code and so need the string constructor.
        /// </summary>
        private readonly int? _productPeriodId;

        public PortalProductPeriodInstanceService(IHttpClientService httpClient, string productPeriodCode)
        {
            _httpClient = httpClient;
            _productPeriodCode = productPeriodCode;
        }


        public PortalProductPeriodInstanceService(IHttpClientService httpClient, int productPeriodId)
        {
            _httpClient = httpClient;
            _productPeriodId = productPeriodId;
        }

        public async Task<PpProductPeriodDataDto> DataAsync()
        {
            return await _httpClient.GetAsync<PpProductPeriodDataDto>($"api/core/ProductPeriod/{_productPeriodCode}");
        }

        /// <summary>
        /// Built with the string constructor, the id is taken from the period's data first.
        /// </summary>
        public async Task<PpProductPeriodDataDto> SuspendProductPeriodAsync(bool isSuspend)
        {
            return await _httpClient.PutAsync<bool, PpProductPeriodDataDto>(
                $"/api/core/ProductPeriod/{_productPeriodId ?? (await DataAsync()).Id}/suspend",
                isSuspend
            );
        }

        public async Task<PpProductPeriodDataDto> UpdateAsync(PpProductPeriodUpdateDto item)
        {
            return await _httpClient.PutAsync<PpProductPeriodUpdateDto, PpProductPeriodDataDto>(
                $"api/core/ProductPeriod/{_productPeriodCode}",
                item);
        }

        /// <summary>
        /// The code is placed in the URL as given; a null code leaves the last path segment empty.
        /// </summary>
        public Task DeleteAsync()
        {
            return _httpClient.DeleteAsync($"api/core/ProductPeriod/{_productPeriodCode}");
        }

        public Task<PpProductPeriodMarketDto> GetMarketDataAsync()
        {
            return _httpClient.GetAsync<PpProductPeriodMarketDto>($"api/core/ProductPeriod/{_productPeriodCode}/market");
        }
    }
}
