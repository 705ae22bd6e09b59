/*
 * Works on one statement of an organisation, keyed by a statement number string that both
 * constructors set. The read, update, delete and download requests go to paths built by
 * InstanceUrl. A numeric id is converted to that same string, so both forms address the statement
 * in the same way.
 */
using Common.Exceptions;
using Common.Interfaces;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    internal class PortalStatementInstanceService : IStatementInstance
    {
        // Specific to statement
        private readonly string _orgCode;
        private readonly string _statementNumber;
        private readonly IHttpClientService _httpClient;

        public PortalStatementInstanceService(IHttpClientService httpClient, string orgCode, string name)
        {
            _httpClient = httpClient;

            _orgCode = orgCode;
            _statementNumber = name;
        }

        public PortalStatementInstanceService(IHttpClientService httpClient, string orgCode, int id)
        {
            _httpClient = httpClient;

            // Basic sanity checks
            _orgCode = orgCode;
            // Ids of zero or less are refused; the string constructor does no check on its name.
            if (id <= 0) throw new AlsalioInvalidReferenceException($"Invalid statement id : {id}", null);
            _statementNumber = id.ToString();
        }

        private string InstanceUrl(string statementNumber)
        {
            // Example: org "A1" and statement 1005 give "api/org/A1/Statement/1005"; the number is
            // appended without encoding.
            return "api/org/" + _orgCode + "/Statement/" + statementNumber;
        }

        #region IEntityInstance interface
        public async Task<StatementDataDto> DataAsync()
        {
            return await _httpClient.GetAsync<StatementDataDto>(InstanceUrl(_statementNumber));
        }

        public async Task<StatementDataDto> UpdateAsync(StatementUpdateDto item)
        {
            // The DTO goes through StatementUpdateDtoValidator before the PUT.
            await ValidationHelper.ValidateDto(item, new StatementUpdateDtoValidator());
            return await _httpClient.PutAsync<StatementUpdateDto, StatementDataDto>(InstanceUrl(_statementNumber), item);
        }

        public async Task DeleteAsync()
        {
            await _httpClient.DeleteAsync(InstanceUrl(_statementNumber));
        }

        public async Task<Stream> DownloadAsync()
        {
            // Returns the response of the "/download" sub-path as a stream rather than a
            // deserialised DTO.
            return await _httpClient.GetStreamAsync(InstanceUrl(_statementNumber) + "/download");
        }

        public IInvoice Invoices => throw new NotImplementedException();

        public IAttachment Attachments => throw new NotImplementedException();

        #endregion
    }
}
