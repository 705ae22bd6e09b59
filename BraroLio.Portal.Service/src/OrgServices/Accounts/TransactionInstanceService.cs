/*
 * Gathers one account's invoices, payments and statements into a single list that can be sorted,
 * filtered and paged, and queues a file-download request for that account. Both paths use the
 * account number set in the constructor and the repositories, user and organisation from the
 * shared InternalContext. ListAsync builds one union query, applies the caller's ordering and
 * filter strings, counts, loads a page, then MapNotes attaches the newest linked note to each
 * loaded row. DownloadAsync resolves the account id when an account number is present and returns
 * the id and time estimate of the queued request.
 */
using Common;
using Common.Exceptions;
using Humanizer;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.OrgServices.Accounts
{
    public class TransactionInstanceService:
        ITransaction

    {
        private InternalContext _internalContext;
        /// <summary>
        /// Account number that both the list queries and the download lookup match against; it may
        /// be null.
        /// </summary>
        private string _accountNumber;

        public TransactionInstanceService(InternalContext internalContext, string accountNumber = null)
        {
            _internalContext = internalContext;
            _accountNumber = accountNumber;
        }
        public ITransactionInstance this[string name] => throw new NotImplementedException();

        public ITransactionInstance this[int id] => throw new NotImplementedException();

        public Task<TransactionDataDto> CreateAsync(TransactionUpdateDto item)
        {
            throw new NotImplementedException();
        }

        public MetaData Info()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Produces no file itself: it passes a request to MasterService and returns that request's
        /// id and estimated time. The account lookup is scoped by the user's OrgId, while the
        /// request carries EntityOrg's OrgId.
        /// </summary>
        public async Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request)
        {
            int? accountId = null;
            // With no account number, AccountId stays null and AccountNumber is sent as an empty
            // string.
            if (!string.IsNullOrWhiteSpace(_accountNumber))
            {
                // Projects only three columns before the lookup and throws a not-found exception
                // when no account in the org matches.
                var account = await _internalContext.CoreRepo.Accounts
                    .Items
                    .Select(n=> new {n.AccountId, n.AccountNumber, n.OrgId})
                    .FirstOrDefaultAsync(n=>n.AccountNumber == _accountNumber && n.OrgId == _internalContext.UserItemDto.OrgId) ?? throw new global::BraroLio.Common.Exceptions.AlsalioNotFoundException($"Could not find account with account number: {_accountNumber}");

                accountId = account.AccountId;
            }

            var fileDownloadResult = await _internalContext.MasterService.CreateFileRequestAsync(new FileDownloadRequestCreateExtendedDto<TransactionRequestDownloadDto>()
            {
                AccountId = accountId,
                OrgId = _internalContext.EntityOrg.OrgId,
                Request = request,
                UserId = _internalContext.UserItemDto.UserId,
                AccountNumber = _accountNumber ?? string.Empty,
                EntityType = FileDownloadEntityType.Account,
                RequestType = FileRequestType.AccountFinance
            });

            var response = new TransactionResponseDownloadDto
            {
                FileRequestId = fileDownloadResult.FileDownloadRequestId,
                EstimatedTimeInSeconds = fileDownloadResult.TimeEstimatedSeconds
            };

            return response;
        }
        /// <summary>
        /// Applies options in this order: defaults, union, order, filter, count, page, then notes.
        /// </summary>
        public async Task<QueryResult<TransactionItemDto>> ListAsync(TransactionQueryDto queryRequest)
        {
            // A null query is replaced by a default one, so later property reads cannot fail.
            if(queryRequest == null)
            {
                queryRequest = new TransactionQueryDto();
            }
            // The default "Date DESC" puts the newest transactions first. Ordering and filter
            // strings are parsed by System.Linq.Dynamic.Core against TransactionItemDto property
            // names such as Date, Amount or Type.
            if (string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            {
                queryRequest.OrderBy = $"Date DESC";
            }

            var result = new QueryResult<TransactionItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // Invoices are listed only when the account is not the parent of any other account.
            // Statements are listed only when it is one, so a parent account shows statements in
            // place of invoices. Payments are listed in both cases unless Removed. Each branch
            // sets Type because ids from the three tables can be equal. Union, unlike Concat, also
            // drops rows that are identical in every column.
            var itemsQuery = _internalContext.CoreRepo.Invoices
                .Items
                .Include(n=>n.Account)
                .Where(n => (n.Account.AccountNumber == _accountNumber) 
                            && (n.OrgId == _internalContext.EntityOrg.OrgId) 
                            && !_internalContext.CoreRepo.Accounts.Items.Any(m => m.ParentAccountId == n.Account  .AccountId))
                .Select(n => new TransactionItemDto
                {
                    Id = n.InvoiceId,
                    TransactionRef = n.InvoiceNumber,
                    DueDate =  n.DueDate,
                    Amount = n.Total,
                    Date = n.IssueDate,
                    Description = String.Empty,
                    Outstanding = n.UnAllocatedAmount,
                    Type = AccountFinanceType.Invoice,
                    Status = n.InvoiceStatus
                })

                .Union(_internalContext.CoreRepo.Payments.Items.Include(n=>n.Account)
                .Where(n => n.Account.AccountNumber == _accountNumber && n.OrgId == _internalContext.EntityOrg.OrgId && n.PaymentStatus != FinancialStatuses.Removed)
                .Select(n => new TransactionItemDto
                {
                    Id = n.PaymentId,
                    TransactionRef = n.PaymentName,
                    DueDate = n.EffectiveDate,
                    Amount = n.Amount,
                    Date = n.TransactionDateUtc,
                    Description = n.PaymentDescription,
                    Outstanding = n.UnAllocatedPaymentAmount,
                    Type = AccountFinanceType.Payment,
                    Status = n.PaymentStatus
                }))

                .Union(_internalContext.CoreRepo.Statements.Items
                .Include(n=>n.Account)
                .Where(n => n.Account.AccountNumber == _accountNumber && n.OrgId == _internalContext.EntityOrg.OrgId && _internalContext.CoreRepo.Accounts.Items.Any(m => m.ParentAccountId == n.Account.AccountId))
                .Select(n => new TransactionItemDto
                {
                    Id = n.StatementId,
                    TransactionRef = n.StatementNumber,
                    DueDate = n.DueDate,
                    Amount = n.TotalAmount,
                    Date = n.IssueDate,
                    Description = string.Empty,
                    Outstanding = n.StatementItems.Sum(m=>m.Invoice.UnAllocatedAmount),
                    Type = AccountFinanceType.Statement,
                    Status = n.StatementStatus
                }))

                .OrderBy(queryRequest.OrderBy)
                .AsQueryable();

            // The caller's filter is applied after ordering and before counting, so TotalCount
            // reflects the filtered rows.
            if (!string.IsNullOrWhiteSpace(queryRequest.Where))
            {
                itemsQuery = itemsQuery.Where(queryRequest.Where);
            }

            // NoCount skips the count query. CountOnly returns right after the count without
            // loading Items or notes.
            if (!queryRequest.NoCount)
            {
                result.TotalCount = await itemsQuery.CountAsync();
            }

            if (queryRequest.CountOnly)
            {
                return result;
            }

            // Skip and Take come from the PageSize and PageNum copied into the result above.
            result.Items = await itemsQuery
                .Skip(result.Skip())
                .Take(result.Take())
                .ToListAsync();

            // Notes are fetched only for the page just loaded, not for the whole result set.
            await MapNotes(result);

            return result;
        }

        /// <summary>
        /// Splits the page's ids into three lists by Type, then runs one query for every note
        /// linked to any of them, so each row does not need its own round trip. Each row is then
        /// matched in memory against the link column for its own type, and the note with the latest
        /// CreatedDate is kept.
        /// </summary>
        private async Task MapNotes(QueryResult<TransactionItemDto> result)
        {
            var invoiceIds = result.Items.Where(n => n.Type == AccountFinanceType.Invoice)
                .Select(n => n.Id).ToList();

            var statementIds = result.Items.Where(n => n.Type == AccountFinanceType.Statement)
                .Select(n => n.Id).ToList();

            var paymentIds = result.Items.Where(n => n.Type == AccountFinanceType.Payment)
                .Select(n => n.Id).ToList();

            var notes = await _internalContext.CoreRepo.Notes
                .Items
                .Where(n => n.NoteLinks.Any(m => (m.InvoiceId != null && invoiceIds.Contains(m.InvoiceId.Value)) ||
                                                 (m.StatementId != null && statementIds.Contains(m.StatementId.Value)) ||
                                                 (m.PaymentId != null && paymentIds.Contains(m.PaymentId.Value))
                ))
                .Select(n=>new {n.Id, n.Title, n.HtmlContent, CreatedDate= n.CreatedDate ?? DateTime.Now, n.NoteLinks})
                .ToListAsync();


            // A row whose Type is not Invoice, Payment or Statement throws
            // AlsalioArgumentException. The queries above set only those three values.
            result.Items.ForEach((n) =>
            {
                n.Note = n.Type switch
                {
                    AccountFinanceType.Invoice => notes.Where(m => m.NoteLinks.Any(z => z.InvoiceId == n.Id))
                        .Select(z => new NoteTransactionDto
                        {
                            NoteId = z.Id,
                            Title = z.Title,
                            HtmlContent = z.HtmlContent,
                            CreatedDate = z.CreatedDate
                        })
                        .MaxBy(z => z.CreatedDate),
                    AccountFinanceType.Payment => notes.Where(m => m.NoteLinks.Any(z => z.PaymentId == n.Id))
                        .Select(z => new NoteTransactionDto
                        {
                            NoteId = z.Id,
                            Title = z.Title,
                            HtmlContent = z.HtmlContent,
                            CreatedDate = z.CreatedDate
                        })
                        .MaxBy(z => z.CreatedDate),
                    AccountFinanceType.Statement => notes.Where(m => m.NoteLinks.Any(z => z.StatementId == n.Id))
                        .Select(z => new NoteTransactionDto
                        {
                            NoteId = z.Id,
                            Title = z.Title,
                            HtmlContent = z.HtmlContent,
                            CreatedDate = z.CreatedDate
                        })
                        .MaxBy(z => z.CreatedDate),
                    _ => throw new AlsalioArgumentException("AccountFinanceType is not found")
                };
            });
        }

        /// <summary>
        /// Uses a fresh default query: "Date DESC" ordering, no filter, and the count included.
        /// </summary>
        public Task<QueryResult<TransactionItemDto>> ListAsync()
        {
            return ListAsync(new TransactionQueryDto());
        }
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(TransactionQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(TransactionQueryDto query, string? format) => throw new NotImplementedException();
    }
}
