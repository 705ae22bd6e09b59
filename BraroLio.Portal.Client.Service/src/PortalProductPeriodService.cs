/*
 * Client for product periods in the "core" area. It hands out instance objects keyed either by
 * period code or by numeric id, and it builds its base API path from the org code.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Service
{
    public class PortalProductPeriodService : ClientEntityService<PpProductPeriodDataDto, PpProductPeriodCreateDto, PpProductPeriodCreateDtoValidator, PpProductPeriodUpdateDto, PpProductPeriodUpdateDtoValidator, PpProductPeriodQueryDto, PpProductPeriodQueryDtoValidator, PpProductPeriodItemDto>, IPpProductPeriod
    {
        public PortalProductPeriodService(IHttpClientService httpClient) : base(httpClient, "core")
        {

        }

        /// <summary>
        /// A string gives an instance keyed by period code, and an int gives one keyed by id.
        /// </summary>
        public IPpProductPeriodInstance this[string name] => new PortalProductPeriodInstanceService(_httpClient, name);

        public IPpProductPeriodInstance this[int id] => new PortalProductPeriodInstanceService(_httpClient, id);

        public override string EntityName => "ProductPeriod";

        /// <summary>
        /// With the constructor's "core", this yields "api/core/ProductPeriod". Any other org code
        /// yields "api/org/{org}/ProductPeriod".
        /// </summary>
        public override string Api => _orgCode == "core" ? $"api/core/{EntityName}" : $"api/org/{_orgCode}/{EntityName}";
    }
}
