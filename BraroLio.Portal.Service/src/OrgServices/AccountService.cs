/*
 * Lists, filters, sorts and pages an organisation's accounts for the current user, adds that
 * user's labels to each returned page, and sends file-download requests to per-account instance
 * services. The constructor builds a base query once. It is scoped to the organisation and leaves
 * out cancelled accounts, and for users who are neither admin nor owner it is narrowed to the
 * account numbers assigned to them. ListAsync then projects that base query and passes it through
 * ApplyFilter, which ends in ApplyFilterByLabelAsync. It counts the rows, sorts them with
 * ApplySort, takes one page and fills labels through Addlabels. Hierarchy calls pass straight to
 * the organisation service's account member, and file request calls reach an
 * AccountInstanceService through the indexer.
 */
using System.Linq.Dynamic.Core;
using FluentValidation;
using Humanizer.Localisation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Portal.Service.OrgServices.Accounts;
using BraroLio.Portal.Service.OrgServices.Base;

namespace BraroLio.Portal.Service.OrgServices
{
    /// <summary>
    /// Each instance is bound to the user and organisation in the internal context it is built
    /// with, which it shares with its base class.
    /// </summary>
    public class AccountService : AccountCustomerBaseService, IAccount
    {

        /// <summary>
        /// Deferred query used by ListAsync, so each enumeration runs again against the repository.
        /// For restricted users, though, the allowed account numbers are fixed when the constructor
        /// runs.
        /// </summary>
        private readonly IQueryable<Account> _accountQuery;
        /// <summary>
        /// Id of the current user, used to limit label lookups to labels this user owns.
        /// </summary>
        private readonly int _userId;
        internal AccountService(InternalContext internalContext) : base(internalContext)
        {
            
            _userId = _internalContext.UserItemDto.UserId;
            // Admins and owners see every non-cancelled account of the organisation, and other
            // users only accounts whose numbers appear in their assignments.
            if (internalContext.UserItemDto.IsAdmin || internalContext.UserItemDto.IsOwner)
            {
                _accountQuery = _internalContext.CoreRepo.Accounts.Items.Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && x.AccountStatus!="Cancelled").AsQueryable();
            }
            else
            {
                // Waits synchronously, since a constructor cannot await. The values of the
                // assignment result are flattened into one set, so a number listed under several
                // keys counts once.
                var accountNumbers = GetListAccountAssignToUserAsync().Result.Select(x => x.Value).SelectMany(z => z).ToHashSet();
                _accountQuery = _internalContext.CoreRepo.Accounts.Items
                    .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId && accountNumbers.Contains(x.AccountNumber)&& x.AccountStatus != "Cancelled").AsQueryable();
            }
        }
        /// <summary>
        /// Each access builds a new AccountInstanceService for the given name or number, and
        /// nothing is cached.
        /// </summary>
        public IAccountInstance this[string name] => new AccountInstanceService(name, _internalContext);

        /// <summary>
        /// The id is passed as its string form, so this[5] and this["5"] build equivalent
        /// instances.
        /// </summary>
        public IAccountInstance this[int id] => new AccountInstanceService(id.ToString(), _internalContext);

        public Task<AccountDataDto> CreateAsync(AccountUpdateDto item)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> DownLoadAsync()
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> DownLoadAsync(AccountQueryDto query)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> DownLoadAsync(AccountQueryDto query, string format)
        {
            throw new NotImplementedException();
        }

        public Task<TreeQueryResult<AccountNodeDto>> HierarchyAllAsync(string accountIdOrNumber)
        {
            return _internalContext.OrgService.Account.HierarchyAllAsync(accountIdOrNumber);
        }

        /// <summary>
        /// The file requests of one account, as its account instance hands them out (once the caller may view it).
        /// </summary>
        private IFileDownloadRequest FileRequests(string accountNumber) => this[accountNumber].FileDownloadRequest;

        /// <summary>
        /// Creates a request of the caller's RequestType with the caller's payload, on the account
        /// named by AccountNumber.
        /// </summary>
        public Task<FileDownloadRequestDataDto> CreateFileRequestAsync(
            FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
        {
            return FileRequests(payloadRequest.AccountNumber).CreateAsync(payloadRequest.RequestType, payloadRequest.Request);
        }

        /// <summary>
        /// Lists only the requests of the same account and request type as the payload.
        /// </summary>
        public Task<QueryResult<FileDownloadRequestItemDto>> GetFileRequestList(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
        {
            return FileRequests(payloadRequest.AccountNumber).ListAsync(new FileDownloadRequestQueryDto
            {
                AccountNumber = payloadRequest.AccountNumber,
                RequestType = payloadRequest.RequestType
            });
        }

        public async Task<FileRequestStatusModel?> GetFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
        {
            return await FileRequests(payloadRequest.AccountNumber).GetFileDownloadRequestById(payloadRequest.FileDownloadRequestId);
        }

        public Task CancelFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest)
        {
            return FileRequests(payloadRequest.AccountNumber).CancelFileDownloadRequestById(payloadRequest.FileDownloadRequestId);
        }
        
        /// <summary>
        /// Takes the same create path as CreateFileRequestAsync, but the type is fixed to
        /// DetailUsageMeterData and the payload is a detail usage model.
        /// </summary>
        public Task<FileDownloadRequestDataDto> GetDetailUsageCsv(FileDownloadRequestCreateExtendedDto<DetailUsageDownloadModel> payloadRequest)
        {
            return FileRequests(payloadRequest.AccountNumber).CreateAsync(FileRequestType.DetailUsageMeterData, payloadRequest.Request);
        }

        public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync()
        {
            return await _internalContext.OrgService.Account.HierarchyAsync();
        }

        public async Task<TreeQueryResult<AccountNodeDto>> HierarchyAsync(AccountQueryByHierarchyDto queryRequest)
        {
            // A null queryRequest sends a null account id to the hierarchy call.
            return await _internalContext.OrgService.Account.HierarchyAsync(queryRequest?.AccountId);
        }

        public MetaData Info()
        {
            throw new NotImplementedException();
        }

        public async Task<QueryResult<AccountItemDto>> ListAsync(AccountQueryDto queryRequest)
        {
            // A null request becomes a default query. A request that fails validation throws
            // before any database work.
            queryRequest ??= new AccountQueryDto();
            await new AccountQueryDtoValidator().ValidateAndThrowAsync(queryRequest);
            
            // For restricted users, allowed numbers come from accounts linked to the user through
            // UserAccounts, plus every account whose Path contains one of those numbers as text.
            if (!_internalContext.IsUserAdminOrOwner)
            {
                var accounts = await _internalContext.CoreRepo.Accounts.Items
                    .Where(n => n.UserAccounts.Any(m => m.UserId == _internalContext.UserItemDto.UserId)
                    && n.AccountStatus != "Cancelled" && n.OrgId == _internalContext.EntityOrg.OrgId)
                    .Select(n => n.AccountId).ToListAsync();



                // Turns the linked account ids from the previous query into account numbers, which
                // the Path match below needs.
                var accountnumbers = await _internalContext.CoreRepo.Accounts.Items
                    .Where(x => accounts.Contains(x.AccountId))
                    .Select(x => x.AccountNumber).ToListAsync();

                

                // Runs one synchronous query per linked number, then merges the results and
                // removes duplicates by AccountId. The final rows still come from _accountQuery,
                // so these numbers can only narrow it further.
                var result = accountnumbers.Select(x =>
                {
                    return _internalContext.CoreRepo.Accounts.Items
                        .Where(a => a.Path.Contains(x))
                        .Select(z => new { z.AccountId, z.AccountNumber, z.SiteCode }).ToList();
                }).SelectMany(z => z).DistinctBy(n => n.AccountId).ToHashSet();

                // Child-only keeps accounts with a non-blank SiteCode. Either branch overwrites
                // any AccountNumbers the caller sent.
                if (queryRequest.IsChildAccountOnly)
                {
                    queryRequest.AccountNumbers = result
                        .Where(n => !string.IsNullOrWhiteSpace(n.SiteCode)).Select(n => n.AccountNumber).ToHashSet();
                }
                else
                {
                    queryRequest.AccountNumbers = result.Select(n => n.AccountNumber).ToHashSet();
                }

            }

            // For admins and owners, child-only replaces AccountNumbers with every non-cancelled
            // organisation account that has a site code. Without that flag, the caller's own
            // AccountNumbers are kept and applied in ApplyFilter.
            if (_internalContext.IsUserAdminOrOwner && queryRequest.IsChildAccountOnly)
            {
                queryRequest.AccountNumbers = _internalContext.CoreRepo.Accounts.Items
                                    .Where(x => x.OrgId == _internalContext.EntityOrg.OrgId
                                               && !string.IsNullOrWhiteSpace(x.SiteCode) && x.AccountStatus !="Cancelled"
                                               )
                                    .Select(x => x.AccountNumber)
                                    .ToHashSet();
            }

            // Skip() and Take() on this result later turn PageNum and PageSize into the paging
            // window.
            var queryResult = new QueryResult<AccountItemDto>()
            {
                PageSize = queryRequest.PageSize,
                PageNum = queryRequest.PageNum
            };

            // AccountStatus is derived from Active, so status filters can match only "Active" or
            // "Inactive". A null balance becomes 0 and so matches the Zero filter.
            // PhysicalAddressQuery joins the address parts with no separator, e.g. "1 Main St" and
            // "Town" give "1 Main StTown".
            var query =
                _accountQuery.Where(n=> n.AccountStatus!="Cancelled")
                .Select(a => new AccountItemDto()
                {
                    AccountNumber = a.AccountNumber,
                    AccountId = a.AccountId,
                    AccountName = a.AccountName,
                    AccountType = string.Empty,
                    PhysicalAddress = a.SingleLineAddress,
                    PhysicalAddressQuery = a.SiteAddressLine +
                    a.SiteAddressLine2 +
                    a.SiteAddressLine3 +
                    a.SiteAddressSuburb +
                    a.SiteAddressState +
                    a.SiteAddressPostCode,
                    Suburb = a.SiteAddressSuburb,
                    SiteCode = a.SiteCode,
                    AccountStatus = a.Active ? "Active" : "Inactive",
                    AccountBalance = a.AccountBalance ?? 0,
                    ActualStartDate = a.ActualStartDate,                   
                    ActualEndDate = a.ActualEndDate
                });

            // Filters run before counting, so TotalCount reflects every filtered row, not just one
            // page.
            query = await ApplyFilter(query, queryRequest);

            // NoCount leaves TotalCount unset. CountOnly returns before sorting and paging, with
            // no Items loaded.
            if (!queryRequest.NoCount)
            {
                queryResult.TotalCount = await query.CountAsync();
            }

            if (queryRequest.CountOnly)
            {
                return queryResult;
            }

            // Sorting has to come before Skip/Take, otherwise the page contents would not follow
            // the requested order.
            query = ApplySort(query, queryRequest);
            query = query.Skip(queryResult.Skip()).Take(queryResult.Take());

            queryResult.Items = await query.ToListAsync();

            // Labels are attached after materialisation and only to the accounts on the returned
            // page.
            await Addlabels(queryResult);

            return queryResult;
        }

        /// <summary>
        /// Each criterion that is present adds its own Where, so all supplied criteria must hold
        /// together.
        /// </summary>
        private async Task<IQueryable<AccountItemDto>> ApplyFilter(IQueryable<AccountItemDto> source, AccountQueryDto query)
        {
            // An empty set is treated as no restriction rather than as matching nothing.
            if (query.AccountNumbers != null && query.AccountNumbers.Count != 0)
            {
                source = source.Where(a => query.AccountNumbers.Contains(a.AccountNumber));
            }

            if (!string.IsNullOrEmpty(query.AccountNumber))
            {
                source = source.Where(a => a.AccountNumber == query.AccountNumber);
            }

            if (!string.IsNullOrEmpty(query.AccountStatus))
            {
                // Splits a comma-separated list, e.g. "Active,,Inactive " gives Active and
                // Inactive. Empty parts are dropped before trimming.
                var accountStatuses = query.AccountStatus.Split(',')
                                            .Where(x => !string.IsNullOrEmpty(x))
                                            .Select(x => x.Trim())
                                            .ToList();

                if (accountStatuses.Any())
                {
                    source = source.Where(a => 
                        !string.IsNullOrEmpty(a.AccountStatus) && 
                        accountStatuses.Contains(a.AccountStatus));
                }
            }

            if (!string.IsNullOrEmpty(query.Suburb))
            {
                source = source.Where(a => a.Suburb == query.Suburb);
            }

            // Both dates must be present and both must parse, or no date filter is applied. The
            // range includes both ends, and a date-only ToDate parses as midnight of that day.
            if (!string.IsNullOrEmpty(query.FromDate) && !string.IsNullOrEmpty(query.ToDate))
            {
                if (DateTime.TryParse(query.FromDate, out var fromDate) && DateTime.TryParse(query.ToDate, out var toDate))
                {
                    source = source.Where(a => a.ActualStartDate >= fromDate && a.ActualStartDate <= toDate);

                    Console.WriteLine("FromDate: " + fromDate.ToString("yyyy-MM-dd"));
                    Console.WriteLine("ToDate: " + toDate.ToString("yyyy-MM-dd"));
                }
            }

            // Any other Balance value adds no filter.
            switch (query.Balance)
            {
                case AccountBalance.Positive:
                    source = source.Where(a => a.AccountBalance > 0);
                    break;
                case AccountBalance.Zero:
                    source = source.Where(a => a.AccountBalance == 0);
                    break;
                case AccountBalance.Negative:
                    source = source.Where(a => a.AccountBalance < 0);
                    break;
            }

            // Substring match across number, name, site code and the joined address. Null site
            // codes and addresses are skipped.
            if (!string.IsNullOrEmpty(query.Search))
            {
                source = source.Where(a => a.AccountNumber.Contains(query.Search) ||
                a.AccountName.Contains(query.Search) ||
                (!string.IsNullOrEmpty(a.SiteCode) && a.SiteCode.Contains(query.Search)) ||
                (!string.IsNullOrEmpty(a.PhysicalAddressQuery) && a.PhysicalAddressQuery.Contains(query.Search)));
                              
                    
            }

            // Parsed at run time by System.Linq.Dynamic.Core as a predicate over AccountItemDto
            // properties.
            if (!string.IsNullOrEmpty(query.Where))
            {
                source = source.Where(query.Where);
            }

            return await ApplyFilterByLabelAsync(source, query);
        }

        /// <summary>
        /// Each entry of Labels is a comma-separated group. A group matches accounts carrying any
        /// of its names, and groups combine by intersection. For example, ["Red,Blue", "Gold"]
        /// keeps accounts labelled Red or Blue that are also labelled Gold.
        /// </summary>
        private async Task<IQueryable<AccountItemDto>> ApplyFilterByLabelAsync(IQueryable<AccountItemDto> source,
            AccountQueryDto query)
        {
            // Labels must not be null here; an empty collection returns the source unchanged.
            if (!query.Labels.Any()) return source;


            IEnumerable<string>? labelKeys = null;
            foreach (var labelsString in query.Labels.Where(x => !string.IsNullOrWhiteSpace(x)))
            {
                // Splitting with TrimEntries and RemoveEmptyEntries means " Red , ,Blue" gives Red
                // and Blue, and a group of commas only gives no names and is skipped by the
                // switch.
                var labels = labelsString.Split(',',
                    StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                switch (labels.Length)
                {
                    case > 1:
                        // Only Account labels owned by the current user count, so another user's
                        // label with the same name never matches.
                        var labelKeysQuery = _internalContext.CoreRepo.LabelMembers.Items
                            .Include(i => i.Label).Where(i => i.Label.LabelEntityTypeName == "Account" &&
                                                              i.Label.OwnerUserId == _userId &&
                                                              labels.Contains(i.Label.LabelName))
                            .Select(x => x.MemberKey).ToListAsync();
                        labelKeys = AddPartial(labelKeys, await labelKeysQuery);
                        break;
                    case 1:
                        var labelKeysQuery2 = _internalContext.CoreRepo.LabelMembers.Items
                            .Include(i => i.Label).Where(i => i.Label.LabelEntityTypeName == "Account" &&
                                                              i.Label.OwnerUserId == _userId &&
                                                              i.Label.LabelName.Equals(labels[0]))
                            .Select(x => x.MemberKey).ToListAsync();
                        labelKeys = AddPartial(labelKeys, await labelKeysQuery2);
                        break;
                }
            }


            // labelKeys stays null only when no group produced a name. If groups matched nothing,
            // the key list is empty and every account is excluded.
            if (labelKeys != null)
            {
                // Both sides are lower-cased, so member keys match account numbers regardless of
                // case.
                var distinctLabelKeys = labelKeys.Select(x => x.ToLower()).Distinct().ToArray();
                source = source.Where(a => distinctLabelKeys.Contains(a.AccountNumber.ToLower()));
            }
           

            return source;


        }
        /// <summary>
        /// Numbers are lower-cased and deduplicated, then looked up in chunks of 100, which keeps
        /// each Contains list in the label query bounded.
        /// </summary>
        private async Task Addlabels(QueryResult<AccountItemDto> result)
        {
            var accountNumbers = result.Items.Select(i => i.AccountNumber.ToLower()).Distinct().ToList();            

            foreach (var accounts in accountNumbers.Chunk(100))
            {
                var labelForSiteChunks = await GetLabelForSiteChunks(accounts);
                // A chunk with no labels leaves its accounts untouched.
                if (labelForSiteChunks.Count == 0) continue;

                ProcessAccounts(result, accounts, labelForSiteChunks);
            }
        }

        private async Task<List<LabelEntityItemDto>> GetLabelForSiteChunks(IEnumerable<string> chunks)
        {
            // Joins the current user's Account labels in this organisation to their members whose
            // lower-cased key is in the chunk. Distinct removes repeated label/member pairs.
            return await _internalContext.CoreRepo.Labels.Items
                .Include(x => x.OwnerUser)
                .ThenInclude(x => x.Login)
                .Join(_internalContext.CoreRepo.LabelMembers.Items, label => label.LabelId, member => member.LabelId,
                    (label, member) => new { label, member })
                .Where(x => x.label.LabelEntityTypeName == "Account" &&
                            x.label.OwnerUserId == _userId &&
                            x.label.OrgId == _internalContext.EntityOrg.OrgId && chunks.Contains(x.member.MemberKey.ToLower()))
                .Select(i => new LabelEntityItemDto()
                {
                    MemberKey = i.member.MemberKey.ToLower(),
                    LabelColour = i.label.Colour,
                    LabelName = i.label.LabelName,
                    LabelDescription = i.label.LabelDescription,
                    LabelId = i.label.LabelId
                }).Distinct().ToListAsync();
        }

        /// <summary>
        /// Chunk keys and MemberKey are both lower-case, so plain equality pairs them, while items
        /// are matched to keys ignoring case. An account with no labels keeps whatever Labels it
        /// already had.
        /// </summary>
        private static void ProcessAccounts(QueryResult<AccountItemDto> result, IEnumerable<string> chunks,
            List<LabelEntityItemDto> labelForSiteChunks)
        {
            foreach (var accountNumber in chunks)
            {
                foreach (var account in result.Items.Where(i => i.AccountNumber.Equals(accountNumber, StringComparison.CurrentCultureIgnoreCase)))
                {
                    var memberLabels =
                        labelForSiteChunks.Where(i => i.MemberKey == accountNumber)
                            .Select(i => new LabelItemDto
                            {
                                LabelColor = i.LabelColour,
                                LabelName = i.LabelName
                            }).Distinct().ToList();

                    if (memberLabels.Count != 0) account.Labels = memberLabels;
                }
            }
        }

        public Task<QueryResult<AccountItemDto>> ListAsync()
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(PortalFileDataDto portalFileData)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename)
        {
            throw new NotImplementedException();
        }

        public Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename, string format)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Built with an empty account name, so the token alone selects the file to stream.
        /// </summary>
        public Task<Stream> DownloadFileRequest(string downloadToken)
        {
            return new AccountInstanceFileDownloadRequestService(string.Empty, _internalContext).DownloadFileRequest(downloadToken);
        }
        
        /// <summary>
        /// The first call adopts the partial keys, and each later call intersects with them.
        /// Intersect is deferred, so it runs when ApplyFilterByLabelAsync enumerates the result.
        /// </summary>
        private static IEnumerable<string> AddPartial(IEnumerable<string>? labelKeysQuery, IEnumerable<string>? partialLabelKeysQuery)
        {
            labelKeysQuery = labelKeysQuery != null 
                ? labelKeysQuery.Intersect(partialLabelKeysQuery!) 
                : partialLabelKeysQuery;
            
            return labelKeysQuery!;
        }

        /// <summary>
        /// With no OrderBy, rows sort by SiteCode. Otherwise the string is a Dynamic LINQ ordering
        /// such as "AccountName desc".
        /// </summary>
        private static IQueryable<AccountItemDto> ApplySort(IQueryable<AccountItemDto> source, AccountQueryDto query)
        {
            return string.IsNullOrWhiteSpace(query.OrderBy)
                ? source.OrderBy(a => a.SiteCode)
                : source.OrderBy(query.OrderBy);
        }
    }
}
