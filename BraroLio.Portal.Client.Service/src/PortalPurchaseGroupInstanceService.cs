/*
 * Refers to one purchase group in an organisation, either by numeric id or by name, and reads,
 * deletes or updates it over HTTP. Both constructors check their key and set exactly one of the
 * two fields. Every call then builds the same URL from whichever key is set.
 */
using Common.Exceptions;
using Common.Interfaces;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPurchaseGroupInstanceService : IPurchaseGroupInstance
    {

        private readonly string _orgCode;
        private int? _purchaseGroupId;
        private string? _purchaseGroupName;
        private IHttpClientService _httpClient;

        public PortalPurchaseGroupInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // Zero or negative ids are rejected here, before any request is made. For example, an
            // id of 0 throws at construction.
            if (id <= 0) throw new AlsalioInvalidReferenceException($"Invalid group id : {id}");

            _purchaseGroupId = id;
            _purchaseGroupName = null;
        }

        public PortalPurchaseGroupInstanceService(IHttpClientService httpClient, string orgCode, string name)
        {
            _orgCode = orgCode;
            _httpClient = httpClient;

            // A null or empty name throws at construction.
            if (string.IsNullOrEmpty(name)) throw new AlsalioInvalidReferenceException("Invalid purchase group name");

            _purchaseGroupName = name;
            _purchaseGroupId = null;
        }

        public async Task<PurchaseGroupDataDto> DataAsync()
        {
            return await _httpClient.GetAsync<PurchaseGroupDataDto>(InstanceUrl(_purchaseGroupId, _purchaseGroupName));
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync(InstanceUrl(_purchaseGroupId, _purchaseGroupName));
        }

        public async Task<PurchaseGroupDataDto> UpdateAsync(PurchaseGroupUpdateDto item)
        {
            // Validation is awaited first, so the PUT is sent only after it returns.
            await ValidationHelper.ValidateDto(item, new PurchaseGroupUpdateDtoValidator());

            return await _httpClient.PutAsync<PurchaseGroupUpdateDto, PurchaseGroupDataDto>(InstanceUrl(_purchaseGroupId, _purchaseGroupName), item);
        }

        /// <summary>
        /// The id takes precedence over the name. Id 7 gives "api/org/{org}/PurchaseGroup/7", while
        /// a group built with the name "east" gives ".../PurchaseGroup/east". The throw applies
        /// only when neither key is set.
        /// </summary>
        private string InstanceUrl(int? id, string? name)
        {
            var groupReference = id?.ToString() ?? name
                ?? throw new AlsalioInvalidReferenceException("Invalid purchase group reference");

            return $"api/org/{_orgCode}/PurchaseGroup/{groupReference}";
        }
    }
}
