/*
 * Gives the transaction listing and download requests of one organisation. It reuses the generic
 * entity operations but points them at the transactions path under FileDownloadRequest.
 * DownloadAsync posts a request DTO and reads back a response DTO from the download sub-path.
 */
using Common.Interfaces;
using System.Net.Http;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service
{
    /// <summary>
    /// This Service client supports the Transaction API
    /// </summary>
    public class PortalTransactionService :
        ClientEntityService<TransactionDataDto, TransactionUpdateDto, TransactionUpdateDtoValidator, TransactionUpdateDto, TransactionUpdateDtoValidator, TransactionQueryDto, QueryRequestValidator<TransactionQueryDto>, TransactionItemDto>,
        ITransaction
    {
        public PortalTransactionService(IHttpClientService httpClient, string orgCode) : base(httpClient, orgCode) { }

        #region ITransaction Interface
        public override string EntityName => "FileDownloadRequest";
        /// <summary>
        /// Example: org "A1" gives "api/org/A1/FileDownloadRequest/transactions", so downloads go
        /// to ".../transactions/download".
        /// </summary>
        public override string Api => "api/org/" + _orgCode + "/FileDownloadRequest/transactions";

        public ITransactionInstance this[string name] => throw new NotImplementedException();

        public ITransactionInstance this[int id] => throw new NotImplementedException();

        public async Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request)
        {
            // One POST both sends the request and returns the response DTO; nothing is validated
            // on the client first.
            return await _httpClient.PostAsync<TransactionRequestDownloadDto, TransactionResponseDownloadDto>($"{Api}/download", request);
        }
        #endregion
    }
}
