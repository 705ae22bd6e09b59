using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalInvoiceService : ClientEntityService<
        InvoiceDataDto,
        InvoiceUpdateDto,
        InvoiceUpdateDtoValidator,
        InvoiceUpdateDto,
        InvoiceUpdateDtoValidator,
        InvoiceQueryDto,
        InvoiceQueryRequestValidator,
        InvoiceItemDto>, IInvoice
    {
        public PortalInvoiceService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode)
        {
        }

        public override string EntityName => "invoice";

        public IInvoiceInstance this[string name] => new PortalInvoiceInstanceService(_httpClient,_orgCode,name);

        public IInvoiceInstance this[int id] => new PortalInvoiceInstanceService(_httpClient, _orgCode, id);
        /// <summary>
        /// Lists invoices with only the common query fields; a null request sends no query string.
        /// </summary>
        public override async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
        {
            var query = queryRequest?.ReadQueryRequest();
            var response = await _httpClient.GetAsync<QueryResult<InvoiceItemDto>>($"api/org/{_orgCode}/Invoice{query?.ToQueryString()}");
            return response;
        }
    }
}
