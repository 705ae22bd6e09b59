/*
 * Transaction service bound to a single account. The account number passed at construction goes
 * into the overridden Api route, so DownloadAsync, which builds on Api, addresses only that
 * account's transactions.
 */
using Common.Interfaces;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Service;

public class PortalAccountTransactionService : ClientEntityService<TransactionDataDto, TransactionUpdateDto, TransactionUpdateDtoValidator, TransactionUpdateDto, TransactionUpdateDtoValidator, TransactionQueryDto, QueryRequestValidator<TransactionQueryDto>, TransactionItemDto>,
    ITransaction
{
    /// <summary>
    /// Stored once in the constructor and read each time Api is evaluated.
    /// </summary>
    private readonly string _accountNumber;

    public PortalAccountTransactionService(IHttpClientService httpClient, string orgCode, string accountNumber) : base(httpClient, orgCode)
    {
        _accountNumber = accountNumber;
    }

    public new ITransactionInstance this[string name] => throw new NotImplementedException();

    public new ITransactionInstance this[int id] => throw new NotImplementedException();

    public async Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request)
    {
        // The download route is Api with "/download" appended, so it changes whenever Api's format
        // changes.
        return await _httpClient.PostAsync<TransactionRequestDownloadDto, TransactionResponseDownloadDto>($"{Api}/download", request);
    }

    public override string EntityName => "transaction";
    /// <summary>
    /// Evaluated on each read; for example, org "X1" and account "42" give
    /// "api/org/X1/Account/42/transactions".
    /// </summary>
    public override string Api => $"api/org/{_orgCode}/Account/{_accountNumber}/transactions";
}
