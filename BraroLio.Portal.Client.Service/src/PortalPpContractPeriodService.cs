/*
 * Covers the contract periods of an org in two parts. A collection service relies on
 * ClientEntityService for its create, update and list behaviour and only supplies the entity name
 * and an int indexer. An instance class addresses one period by its int id, reading with a GET and
 * updating with a PUT on api/org/{org}/PurchaseContractPeriod/{id}. It also updates a period's
 * environment certificate data with a PUT to a sub-path of that route.
 */
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using Common.Interfaces;
using Common.Models;
using Common.Exceptions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    public class PortalPpContractPeriodService : ClientEntityService<
        PurchaseContractPeriodDataDto, PurchaseContractPeriodUpdateDto, PurchaseContractPeriodUpdateDtoValidator,
        PurchaseContractPeriodUpdateDto, PurchaseContractPeriodUpdateDtoValidator,
        PurchaseContractPeriodQueryDto, Model.Interface.ProgressivePurchasing.PurchaseContractPeriodQueryDtoValidator, PurchaseContractPeriodItemDto
        >, IPurchaseContractPeriod
    {
        public PortalPpContractPeriodService(
            IHttpClientService httpClient,
            string orgCode) : base(httpClient, orgCode)
        {
        }

        public override string EntityName => "purchaseContractPeriod";

        public IPurchaseContractPeriodInstance this[string name] => throw new NotImplementedException();

        /// <summary>
        /// The id is passed on without a range check, so this[0] yields an instance whose URLs end
        /// in /PurchaseContractPeriod/0.
        /// </summary>
        public IPurchaseContractPeriodInstance this[int id]
        {
            get
            {
                return new PortalPpContractPeriodInstanceService(_httpClient, _orgCode, id);
            }
        }
    }

    public class PortalPpContractPeriodInstanceService : IPurchaseContractPeriodInstance
    {
        private readonly IHttpClientService _httpClient;
        private readonly string _orgCode;
        /// <summary>
        /// Kept as an int and formatted into each URL, so id 15 gives
        /// .../PurchaseContractPeriod/15.
        /// </summary>
        private readonly int _cid;
        public PortalPpContractPeriodInstanceService(
            IHttpClientService httpClient,
            string orgCode,
            int contractPeriodId
            )
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
            _cid = contractPeriodId;
        }

        public async Task<PurchaseContractPeriodDataDto> DataAsync()
        {
            var url = $"api/org/{_orgCode}/PurchaseContractPeriod/{_cid}";
            return await _httpClient.GetAsync<PurchaseContractPeriodDataDto>(url);
        }


        public async Task<PurchaseContractPeriodDataDto> UpdateAsync(PurchaseContractPeriodUpdateDto item)
        {
            var url = $"api/org/{_orgCode}/PurchaseContractPeriod/{_cid}";
            return await _httpClient.PutAsync<PurchaseContractPeriodUpdateDto, PurchaseContractPeriodDataDto>(url, item);
        }
        public Task DeleteAsync()
        {
            throw new NotImplementedException();
        }

        public async Task<PurchaseContractPeriodDataDto> UpdateEnvironmenCertificatePeriodAsync(PurchaseContractEnvironmentCertificatePeriodUpdateDto item)
        {
            // The update-ecproductperiod sub-path sits on the period route; the PUT sends the
            // environment certificate dto and returns the whole period as
            // PurchaseContractPeriodDataDto.
            var url = $"api/org/{_orgCode}/PurchaseContractPeriod/{_cid}/update-ecproductperiod";
                return await _httpClient.PutAsync<
                    PurchaseContractEnvironmentCertificatePeriodUpdateDto,
                    PurchaseContractPeriodDataDto
                >(url, item);
        }
    }
}
