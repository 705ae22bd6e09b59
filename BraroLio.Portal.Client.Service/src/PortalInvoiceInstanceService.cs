/*
 * One invoice of an organisation, keyed by its invoice number. Both constructors reduce the key to
 * a string, so every call shares the route "api/org/{org}/Invoice/{number}". The document
 * download, line items and diagram are sub-routes of it. Read, update and delete act on the route
 * itself.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalInvoiceInstanceService : IInvoiceInstance
    {
        private readonly string _orgCode;
        private string? _invoiceNumber;
        private IHttpClientService _httpClient;

        /// <summary>
        /// The given name is used as the invoice number exactly as passed.
        /// </summary>
        public PortalInvoiceInstanceService(IHttpClientService httpClient,  string orgCode,string name)
        {
            _httpClient = httpClient;
            _orgCode = orgCode;
            _invoiceNumber = name;
        }
        /// <summary>
        /// A positive id is stored as its decimal text, so id 42 and name "42" address the same
        /// route. Zero or negative ids throw.
        /// </summary>
        public PortalInvoiceInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            _httpClient=httpClient;
            _orgCode = orgCode;
            if (id <= 0)
            {
                throw new AlsalioInvalidReferenceException($"Invalid invoice id : {id}");
            }
            _invoiceNumber = id.ToString();
        }

        public async Task<InvoiceDataDto> DataAsync()
        {
            var response = await _httpClient.GetAsync<InvoiceDataDto>(InstanceUrl(_invoiceNumber));
            return response;
        }

        public async Task<InvoiceDataDto> UpdateAsync(InvoiceUpdateDto item)
        {
            // Validation runs before the PUT, so a failed check ends the call and no request is
            // sent.
            await ValidationHelper.ValidateDto(item, new InvoiceUpdateDtoValidator());
            return await _httpClient.PutAsync<InvoiceUpdateDto, InvoiceDataDto>(InstanceUrl(_invoiceNumber), item);
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync(InstanceUrl(_invoiceNumber));
        }

        /// <summary>
        /// The invoice document itself, e.g. "api/org/A1/Invoice/INV9/download".
        /// </summary>
        public async Task<Stream> DownloadAsync()
        {
            return await _httpClient.GetStreamAsync(InstanceUrl(_invoiceNumber) + "/download");
        }

        public async Task<List<InvoiceLineItemDto>> GetInvoiceLineItemsAsync()
        {
            // Returns the line items as a list fetched from the "/lineitems" sub-route.
            return await _httpClient.GetAsync<List<InvoiceLineItemDto>>(InstanceUrl(_invoiceNumber) + "/lineitems");
        }

        public async Task<InvoiceRelatedDiagramDto> GetInvoiceRelatedDiagramAsync()
        {
            return await _httpClient.GetAsync<InvoiceRelatedDiagramDto>(InstanceUrl(_invoiceNumber) + "/Diagram");
        }

        /// <summary>
        /// Builds the route from the org code and the number. For example, "A1" and "INV9" give
        /// "api/org/A1/Invoice/INV9". The download, line-item and diagram calls append their
        /// suffixes to this string.
        /// </summary>
        private string InstanceUrl(string invoiceNumber)
        {
            var url = $"api/org/{_orgCode}/Invoice/{invoiceNumber}" ;
            return url;
        }
    }
}
