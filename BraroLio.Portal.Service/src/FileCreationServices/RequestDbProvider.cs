/*
 * Reads and writes file download requests and looks up the accounts, files, orgs and financial
 * documents that go with them, all through the one ICoreRepo given to the constructor. Requests
 * form a two-level tree: a parent request and its direct children, joined by ParentFileRequestId.
 * Lookups throw AlsalioNotFoundException when the requested row is missing, except GetFile and
 * GetOrg, which return null. Each write method ends with a single SaveChangesAsync, so the changes
 * made in that call are committed together. The status and document methods project straight into
 * DTOs in the query rather than returning entities.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Service.FileCreationServices
{
    public class RequestDbProvider : IRequestDbProvider
    {
        /// <summary>
        /// Shared by every method; each write method relies on this repo tracking the entities it
        /// changes until its own SaveChangesAsync.
        /// </summary>
        private ICoreRepo _coreRepo;
        /// <summary>
        /// Caps how many file names go into one GetFiles query; for example, 1,200 names run as
        /// three queries of 500, 500 and 200.
        /// </summary>
        private const int MaxBatchSize = 500;

        public RequestDbProvider(ICoreRepo coreRepo)
        {
            _coreRepo = coreRepo;
        }

        /// <summary>
        /// Throws AlsalioNotFoundException when the request id does not exist.
        /// </summary>
        public async Task<FileRequestDownload> GetFileRequest(int requestId)
        {
            // The parent is loaded first so a missing id throws before the child query runs.
            var request = await _coreRepo.FileRequestDownloads.Items
                .Include(x => x.Account)
                .Include(x => x.Org)
                .Include(x => x.User)
                .FirstOrDefaultAsync(x => x.FileRequestId == requestId) ?? throw new AlsalioNotFoundException($"File request with {requestId} not found.");

          // Loads only direct children, with the same three navigations as the parent;
          // grandchildren are not fetched.
          var childInputs = await _coreRepo.FileRequestDownloads.Items
                .Include(x => x.Account)
                .Include(x => x.Org)
                .Include(x => x.User)
                .Where(x => x.ParentFileRequestId == requestId)
                .ToListAsync();

            // Overwrites whatever ChildRequests held with the freshly queried list.
            request.ChildRequests = childInputs;
            return request;
        }

        public async Task SaveFileRequest(FileRequestDownload request, bool isSaveChildRequest)
        {
            try
            {
                // An id of 0 marks a new request, which is only added; the child loop below runs
                // only in the update branch.
                if( request.FileRequestId == 0)
                {
                   
                    _coreRepo.FileRequestDownloads.Add(request);
                }
                else
                {
                    // Loads the stored row, then copies each listed field from the incoming object
                    // onto it, so any property not listed keeps its stored value.
                    var result = _coreRepo.FileRequestDownloads.Items.FirstOrDefault(x => x.FileRequestId == request.FileRequestId) ?? throw new AlsalioNotFoundException("File Request Not Found");

                    result.AccountId = request.AccountId;
                    result.FileId = request.FileId;
                    result.FromDate = request.FromDate;
                    result.Name = request.Name;
                    result.NoCache = request.NoCache;
                    result.OrchestrationId = request.OrchestrationId;
                    result.ParentFileRequestId = request.ParentFileRequestId;
                    result.RequestType = request.RequestType;
                    result.Started = request.Started;
                    result.Status = request.Status;
                    result.TimeEstimatedSeconds = request.TimeEstimatedSeconds;
                    result.ToDate = request.ToDate;
                    result.UserId = request.UserId;
                    result.ValidateOnly = request.ValidateOnly;
                    result.ErrorMessage = request.ErrorMessage;
                    result.FromExistingFile = request.FromExistingFile;
                    result.ZippedContainer = request.ZippedContainer;
                    result.OrgId = request.OrgId;
                    // A file attached to the request is added as a new PortalFile. Setting the
                    // navigation as well as FileId lets EF Core link the two when the file gets
                    // its key on save.
                    if (request.File != null)
                    {
                        _coreRepo.PortalFiles.Add(request.File);
                        result.FileId = request.File.FileId;
                        result.File = request.File;
                    }
                    if (isSaveChildRequest)
                    {
                        // Each child is pointed at this parent's id, but only children with id 0
                        // are added; children that already have an id are not re-added here.
                        foreach (var child in request.ChildRequests)
                        {
                            child.ParentFileRequestId = request.FileRequestId;
                            if (child.FileRequestId == 0)
                            {
                                _coreRepo.FileRequestDownloads.Add(child);
                            }
                        }
                    }
                   
                }
                // Commits the request, any new file and any new children in one save.
                await _coreRepo.SaveChangesAsync();
            }
            catch (Exception ex)
            {

                // Logs the exception, then rethrows it with its original stack trace.
                Console.WriteLine(ex);
                throw;
            }
         
        }

        public async Task DeleteFileRequest(int requestId)
        { 
            // Throws before deleting anything if the id is unknown.
            var result = await _coreRepo.FileRequestDownloads.Items.FirstOrDefaultAsync(x => x.FileRequestId == requestId) ?? throw new AlsalioNotFoundException($"File request with {requestId} not found.");
            _coreRepo.FileRequestDownloads.Delete(result);
            await _coreRepo.SaveChangesAsync();
        }

        public async Task<Account> GetAccount(int accountId, int childDepth)
        {
            var result = await _coreRepo.Accounts.Items            
                             .FirstOrDefaultAsync(x => x.AccountId == accountId) ?? throw new AlsalioNotFoundException($"Account with {accountId} not found.");

            // Returns a new Account holding only these five fields; other properties and
            // navigations of the stored row are not copied.
            var account = new Account
            {
                AccountId = result.AccountId,
                AccountNumber = result.AccountNumber,
                SiteCode = result.SiteCode,
                ActualStartDate = result.ActualStartDate,
                ActualEndDate = result.ActualEndDate,
            };

            return account;
        }

        public async Task<PortalFile?> GetFile(string fileName)
        {
            // Returns null when no file has this name, and the first match when several do.
            return await _coreRepo.PortalFiles.Items.FirstOrDefaultAsync(x => x.FileName == fileName);
        }

        public async Task<List<PortalFile>> GetFiles(List<string> fileNames)
        {
            var result = new List<PortalFile>();
            // An empty name list yields no chunks, so the method returns an empty list without
            // querying.
            var batches = fileNames.Chunk(MaxBatchSize);
            foreach (var item in batches)
            {
                // Results are appended in chunk order. A name that appears in two different chunks
                // returns its file twice.
                var batch = await _coreRepo.PortalFiles.Items.Where(x => item.Any(m => m == x.FileName)).ToListAsync();
                result.AddRange(batch);
            }
            
            return result;
        }
       
        public async Task<List<Account>> GetChildrenByHierarchy(FileRequestDownload request)
        {
            // Uses the account number from the loaded Account navigation and falls back to a
            // lookup by AccountId when that is missing or blank.
            var accountNumber = request.Account?.AccountNumber;
            if (string.IsNullOrWhiteSpace(accountNumber))
            {
                var result = await _coreRepo.Accounts.Items.FirstOrDefaultAsync(n => n.AccountId == request.AccountId) ?? throw new AlsalioNotFoundException($"Account with {request.AccountId} not found.");
                accountNumber = result.AccountNumber ;
            }
            // This is a substring match on Path, so number "12" also matches any path containing
            // "123". Any account whose own path holds the number is returned with the rest.
            var accounts = await _coreRepo.Accounts.Items.Where(n => n.Path!.Contains(accountNumber!)).ToListAsync();            
            return accounts;
        }

        public async Task<List<FileRequestDownload>> GetChildrenRequests(int requestId)
        {
            // Returns direct children with their File loaded, but not Account, Org or User as
            // GetFileRequest does.
            var childInputs = await _coreRepo.FileRequestDownloads.Items
                .Where(n => n.ParentFileRequestId == requestId)
                .Include(x => x.File)
                .ToListAsync();           
            return childInputs;
        }      

        /// <summary>
        /// Status of a request and its direct children; throws AlsalioNotFoundException when the
        /// request id does not exist.
        /// </summary>
        public async Task<FileRequestStatusModel> GetFileStatus(int requestId)
        {
            // FileName comes from the request's Name, not from the file. FilePath and
            // DownloadToken are read through the File navigation.
            var result = await _coreRepo.FileRequestDownloads.Items
                .Include(x=>x.File)
                .Select(n => new FileRequestStatusModel
                {
                    Status = n.Status,
                    ErrorMessage = n.ErrorMessage,
                    FileRequestId = n.FileRequestId,
                    FilePath = n.File.FilePath,
                    FileName = n.Name,
                    DownloadToken = n.File.DownloadToken,
                })
                .FirstOrDefaultAsync(n => n.FileRequestId == requestId) ?? throw new AlsalioNotFoundException($"File request with {requestId} not found.");

           // Lists the direct children as items, turning a null time estimate into 0 so the sum
           // below only adds real values.
           var items = await _coreRepo.FileRequestDownloads.Items
             .Include(x => x.File)
             .Where(n => n.ParentFileRequestId == requestId)
             .Select(n => new FileRequestItemStatusModel
             {
                 Status = n.Status,
                 FilePath = n.File.FilePath,
                 FileRequestItemId = n.FileRequestId,
                 TimeEstimatedSeconds = n.TimeEstimatedSeconds ?? 0,
             })
             .ToListAsync();
             // Counts children whose status is in CompletedList. With 4 children, 3 of them
             // completed, TotalCompletedFile is 3 and CompletedPercentage is 3 * 100.0 / 4 = 75.0.
             var total = items?.Count(n => FileDownloadStatusExtensions.CompletedList.Contains(n.Status)) ?? 0;
            result.TotalCompletedFile = total;
            result.FileRequestItems = items;
            // With no children the percentage is set to 0 instead of dividing by zero.
            result.CompletedPercentage = items != null && items.Count > 0 ? total * 100.0 / (items?.Count ?? 0) : 0;
            // Only children in PendingList add to the estimate; for example, pending estimates of
            // 120 and 30 seconds give 150.
            result.TimeEstimation = items?.Where(n => FileDownloadStatusExtensions.PendingList.Contains(n.Status))?.Sum(n => n.TimeEstimatedSeconds) ?? 0;
            return result;
        }

        public async Task<List<InvoiceDataDto>> GetInvoicesByInvoiceNumber(List<string> invoiceNumbers, int orgId)
        {
            // Matches invoices by number within the given org. Each invoice's files come from its
            // FileLinks, restricted to links whose InvoiceId is that invoice's id. AccountNumber
            // is read through the Account navigation.
            var result = await _coreRepo.Invoices.Items
                .Include(n => n.FileLinks)
                .ThenInclude(n=>n.File)
                .ThenInclude(n=>n.User)
                .Where(n => invoiceNumbers.Contains(n.InvoiceNumber) && n.OrgId == orgId)
                .Select(n => new InvoiceDataDto
                {
                    InvoiceNumber = n.InvoiceNumber ,
                    DueDate = n.DueDate,
                    AccountId = n.AccountId,
                    AccountNumber = n.Account!.AccountNumber,
                    SiteCode = n.SiteRef,
                    Files = n.FileLinks.Where(m => m.InvoiceId == n.InvoiceId)
                                          .Select(m => new PortalFileLinkItemDto
                                          {
                                              FileId = m.FileId,
                                              FileName = m.File.FileName,
                                              DownloadToken = m.File.DownloadToken,
                                              Type = m.FileType
                                          })
                                          .ToList(),
                })
                .ToListAsync();
            return result;
        }

        public async Task<List<StatementDataDto>> GetStatementsByInvoiceNumber(List<string> statementNumbers, int orgId)
        {
            // Same shape as the invoice query: statements are matched by number within the org and
            // returned with only their number and linked files.
            var result = await _coreRepo.Statements.Items
                .Include(n => n.FileLinks)
                .ThenInclude(n => n.File)
                .ThenInclude(n => n.User)
                .Where(n => statementNumbers.Contains(n.StatementNumber)  && n.OrgId == orgId)
                .Select(n => new StatementDataDto
                {
                    StatementNumber = n.StatementNumber,
                    Files = n.FileLinks.Where(m => m.StatementId == n.StatementId)
                                          .Select(m => new PortalFileLinkItemDto
                                          {
                                              FileId = m.FileId,
                                              FileName = m.File.FileName,
                                              DownloadToken = m.File.DownloadToken,
                                              Type = m.FileType
                                          })
                                          .ToList(),
                })
                .ToListAsync();
            return result;
        }

        public async Task<List<PaymentDataDto>> GetPaymentsByInvoiceNumber(List<string> paymentNumbers, int orgId)
        {
            // Matching is on PaymentName while the DTO returns PaymentRef. Payments whose status
            // is Removed are left out.
            var result = await _coreRepo.Payments.Items
                .Include(n => n.FileLinks)
                .ThenInclude(n => n.File)
                .ThenInclude(n => n.User)
                .Where(n => paymentNumbers.Contains(n.PaymentName) && n.PaymentStatus != FinancialStatuses.Removed && n.OrgId == orgId)
                .Select(n => new PaymentDataDto
                {
                    PaymentRef = n.PaymentRef,
                    Files = n.FileLinks.Where(m => m.PaymentId == n.PaymentId)
                                          .Select(m => new PortalFileLinkItemDto
                                          {
                                              FileId = m.FileId,
                                              FileName = m.File.FileName,
                                              DownloadToken = m.File.DownloadToken,
                                              Type = m.FileType
                                          })
                                          .ToList(),
                })
                .ToListAsync();
            return result;
        }

        public string? GetOrg(int orgId)
        {
            // Runs synchronously and returns null when no org has this id.
            var org = _coreRepo.Orgs.Items.FirstOrDefault(i => i.OrgId == orgId);
            return org?.OrgCode;
        }
    }
}
