/*
 * Serves file download requests for one account number, or for the whole organisation when the
 * number is empty. Listing filters, projects and pages repository rows directly. Creating looks up
 * the account, then passes an extended request to the master service. Status, cancel and file
 * streaming go through per-request instances built from an id or a download token, or through the
 * master service. Transaction downloads are handed to a transaction service scoped the same way.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Service.OrgServices.Accounts;

public class AccountInstanceFileDownloadRequestService : IFileDownloadRequest

{
    private readonly InternalContext _internalContext;
    private readonly string _accountNumber;

    /// <summary>
    /// An empty account number makes ListAsync cover every request of the context's organisation
    /// instead of one account.
    /// </summary>
    internal AccountInstanceFileDownloadRequestService(string accountNumber, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _accountNumber = accountNumber;
    }

    /// <summary>
    /// Each access builds a fresh instance from the id or token; nothing is queried until a method
    /// on that instance runs.
    /// </summary>
    public IFileDownloadRequestInstance this[int id]
        => new FileDownloadRequestInstance(id, _internalContext);

    public IFileDownloadRequestInstance this[string downloadToken]
        => new FileDownloadRequestInstance(downloadToken, _internalContext);

    public async Task<QueryResult<FileDownloadRequestItemDto>> ListAsync(FileDownloadRequestQueryDto queryRequest)
    {
        // A null query falls back to a default DTO, so paging uses that DTO's default page number
        // and size and no type filter applies.
        if (queryRequest == null)
        {
            queryRequest = new FileDownloadRequestQueryDto();
        }

        // Account numbers match case-insensitively here (without one: every request of the org),
        // and child requests (those with a parent id) are left out. Without a request type every
        // type is listed.
        var query = _internalContext.CoreRepo.FileRequestDownloads.Items
            .Where(n => (_accountNumber == string.Empty ? n.OrgId == _internalContext.EntityOrg.OrgId : n.Account.AccountNumber.ToLower() == _accountNumber.ToLower())
                        && (n.ParentFileRequestId.HasValue == false) && (queryRequest.RequestType == null || n.RequestType == queryRequest.RequestType)) 
            .Select(n => new FileDownloadRequestItemDto
            {
                FileDownloadRequestId = n.FileRequestId, 
                AccountNumber = n.Account.AccountNumber,
                FromDate = n.FromDate ?? DateTime.MinValue,
                ToDate = n.ToDate ?? DateTime.MinValue,
                NoCache = n.NoCache,
                RequestType = n.RequestType,
                Status = n.Status,
                ValidateOnly = n.ValidateOnly
            }).OrderByDescending(x => x.FileDownloadRequestId);
        // The count runs on the full filtered query before Skip/Take, so TotalCount reports all
        // matches and not only the returned page.
        var count = await query.CountAsync();
        var response = new QueryResult<FileDownloadRequestItemDto>
        {
            PageNum = queryRequest.PageNum,
            PageSize = queryRequest.PageSize,
            TotalCount = count
        };
        // Ordering by descending request id keeps pages stable between calls, with the highest ids
        // on the first page.
        var res = await query.Skip(response.Skip())
                             .Take(response.Take())
                             .ToListAsync(); ;
        response.Items = res;
        return response;
    }
    public async Task<QueryResult<FileDownloadRequestItemDto>> ListAsync()
        => await ListAsync(new FileDownloadRequestQueryDto());

    public async Task<FileDownloadRequestDataDto> CreateAsync(FileRequestType requestType, FileDownloadRequestCreateDto request)
    {
        // Unlike listing, this lookup compares the account number exactly and restricts it to the
        // current user's organisation; a miss throws not-found before any request is created.
        var account = await _internalContext.CoreRepo.Accounts.Items.Select(n =>
            new
            {
                n.AccountId,
                n.AccountNumber,
                n.OrgId
            })
            .FirstOrDefaultAsync(n => n.AccountNumber == _accountNumber &&
                                      n.OrgId == _internalContext.UserItemDto.OrgId) ??
            throw new AlsalioNotFoundException($"Could not find account with account number: {_accountNumber}");

        // OrgId is taken from EntityOrg here, while the account lookup above filtered on the
        // user's OrgId.
        return await _internalContext.MasterService.CreateFileRequestAsync(new FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto>()
        {
            AccountId = account.AccountId,
            OrgId = _internalContext.EntityOrg.OrgId,
            Request = request,
            UserId = _internalContext.UserItemDto.UserId,
            AccountNumber = _accountNumber,
            EntityType = FileDownloadEntityType.Account,
            RequestType = requestType
        });
    }

    /// <summary>
    /// An empty account number becomes null, so the transaction service is given no account.
    /// </summary>
    public Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request)
        => new TransactionInstanceService(_internalContext, string.IsNullOrEmpty(_accountNumber) ? null : _accountNumber).DownloadAsync(request);

    public Task<FileRequestStatusModel> GetFileDownloadRequestById(int id) => this[id].GetStatusAsync();

    /// <summary>
    /// The status is read again after cancelling, so the caller gets the state that follows the
    /// cancel.
    /// </summary>
    public async Task<FileRequestStatusModel> CancelFileDownloadRequestById(int id)
    {
        await _internalContext.MasterService.CancelFileRequest(id);
        return await _internalContext.MasterService.GetFileStatus(id);
    }

    /// <summary>
    /// Only the second element of the instance's download result, the stream, is returned; the
    /// first is dropped.
    /// </summary>
    public async Task<Stream> DownloadFileRequest(string token)
        => (await new FileDownloadRequestInstance(token, _internalContext).DownloadAsync()).Item2;
}
