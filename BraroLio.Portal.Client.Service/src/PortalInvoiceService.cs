/*
 * Lists an organisation's invoices, fetches their history over a date range, and hands out
 * single-invoice handles by number or by id. Both indexers build the same kind of handle, and the
 * list override sends only the common query fields.
 */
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

        /// <summary>
        /// No check is made on the name, either here or in the handle it builds.
        /// </summary>
        public IInvoiceInstance this[string name] => new PortalInvoiceInstanceService(_httpClient,_orgCode,name);

        /// <summary>
        /// Ids of zero or below throw when this handle is built.
        /// </summary>
        public IInvoiceInstance this[int id] => new PortalInvoiceInstanceService(_httpClient, _orgCode, id);

        /// <summary>
        /// Dates go as yyyy-MM-dd, e.g. "api/org/A1/invoice/history?startDate=2024-01-01&amp;endDate=2024-12-31".
        /// </summary>
        public async Task<List<InvoiceHistoryDto>> GetInvoiceHistoryAsync(DateOnly startDate, DateOnly endDate)
        {
            return await _httpClient.GetAsync<List<InvoiceHistoryDto>>(
                $"{Api}/history?startDate={startDate:yyyy-MM-dd}&endDate={endDate:yyyy-MM-dd}");
        }
        /// <summary>
        /// Lists invoices with only the common query fields; a null request sends no query string.
        /// </summary>
        public override async Task<QueryResult<InvoiceItemDto>> ListAsync(InvoiceQueryDto queryRequest)
        {
            // With a null request both the query and its string are null, so the URL ends at
            // "Invoice".
            var query = queryRequest?.ReadQueryRequest();
            var response = await _httpClient.GetAsync<QueryResult<InvoiceItemDto>>($"api/org/{_orgCode}/Invoice{query?.ToQueryString()}");
            return response;
        }
    }
}
