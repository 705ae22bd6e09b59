/*
 * Lists an org's payments and hands out per-payment objects. It reuses ClientEntityService with
 * PaymentUpdateDto as both the create and the update type, and uses PortalPaymentInstanceService
 * for single payments.
 */
using System;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface;
using Common.Interfaces;
using Common.Models;
using Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalPaymentService : ClientEntityService<
        PaymentDataDto, PaymentUpdateDto, PaymentUpdateDtoValidator,
        PaymentUpdateDto, PaymentUpdateDtoValidator,
        PaymentQueryDto, PaymentQueryRequestValidator, PaymentItemDto
        >, IPayment
    {

        public PortalPaymentService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public override string EntityName => "payment";

        public override string Api => $"api/org/{_orgCode}/payment";

        /// <summary>
        /// Overrides the base listing to GET api/org/{org}/Payment followed by the query string
        /// built from the request.
        /// </summary>
        public override async Task<QueryResult<PaymentItemDto>> ListAsync(PaymentQueryDto queryRequest)
        {
            // A null request leaves builder and query null, and a null interpolates as empty text,
            // so the URL ends in /Payment with no filter.
            var builder = queryRequest?.ReadQueryRequest();
            var query = builder?.ToQueryString();
            var url = $"api/org/{_orgCode}/Payment{query}";
            return await _httpClient.GetAsync<QueryResult<PaymentItemDto>>(url);
        }

        /// <summary>
        /// The name is passed through unchecked; only the int constructor of the instance class
        /// validates its value.
        /// </summary>
        public IPaymentInstance this[string name] 
        {
            get
            {
                return new PortalPaymentInstanceService(_httpClient, _orgCode, name);
            }
        }

        public IPaymentInstance this[int id] => throw new NotImplementedException();
    }
}
