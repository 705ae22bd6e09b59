/*
 * Builds account-based CSV downloads and, for a zipped container, packs the CSV files of the child
 * requests into one parent zip. Validation checks the account and the date range and names the
 * parent zip. It then either reuses a stored file with that name or estimates the run time from
 * the sites that overlap the range, and may create child requests at once. Subclasses supply
 * CreateChildRequests and CreateCsvPayload, and GetSubTasksAsync creates and saves children if
 * none exist yet. ProcessRequestAsync then writes a single CSV through CreateFile or zips the
 * child files through CombineFiles, and records status, name and file on the request it was given.
 */
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers
{
    /// <summary>
    /// Subclasses implement the two abstract methods and may override the limits, names and flags
    /// below, while the validation and processing flow stays here.
    /// </summary>
    public abstract class AccountCsvSiteBasedProvider : FileRequestProvider
    {

        /// <summary>
        /// Passed as the second argument of Database.GetAccount on every account lookup in this
        /// class.
        /// </summary>
        private const int AllChildren = 99;


        /// <summary>
        /// GetSubTasksAsync reads request.ChildRequests right after this call, so that list is
        /// where the new children are looked for.
        /// </summary>
        internal abstract Task CreateChildRequests(FileRequestDownload request);
        /// <summary>
        /// An empty or whitespace payload makes CreateFile return null, which ProcessRequestAsync
        /// reports as RequestNotRequiredOrCancelled. The flag picks the Complete or Partial name
        /// suffix and is stored on the file.
        /// </summary>
        internal abstract Task<(string payload, bool dataComplete)> CreateCsvPayload(FileRequestDownload request);

        /// <summary>
        /// GetMonths adds one entry per one-month step from FromDate, so a range from the 1st of a
        /// month to the 1st of the month a year later gives 13 entries and is still allowed by the
        /// default of 24.
        /// </summary>
        protected virtual int MAXMONTHS { get { return 24; } }

        protected virtual int EstimatedTimeForExistingFile { get { return 60; } }

        /// <summary>
        /// Seconds per overlapping site in the estimate without cache: 3 sites give 180 seconds
        /// with the default.
        /// </summary>
        protected virtual int EstimatedTimeForNewFile { get { return 60; } }

        /// <summary>
        /// When false, validation never looks for an existing file and always uses the per-site
        /// estimate.
        /// </summary>
        protected virtual bool CacheSupported => true;

        
        /// <summary>
        /// When false, children are only created later, by GetSubTasksAsync.
        /// </summary>
        protected virtual bool CreateRequestsInValidateStage => false;

        /// <summary>
        /// Validation always passes complete as true, so the cache lookup can only match a Complete
        /// archive, and CombineFiles later renames the zip with the real flag.
        /// </summary>
        protected virtual string ParentName(FileRequestType requestType, string accountNumber, DateTime fromDate, DateTime toDate, bool complete)
        {
            return $"{requestType}_{accountNumber}_{fromDate:ddMMyyyy}_{toDate:ddMMyyyy}_{(complete ? "Complete" : "Partial")}.zip";
        }

        /// <summary>
        /// Used for each CSV written by CreateFile, with the same pattern as ParentName but a .csv
        /// extension.
        /// </summary>
        protected virtual string ChildName(FileRequestType requestType, string accountNumber, DateTime fromDate, DateTime toDate, bool complete)
        {
            return $"{requestType}_{accountNumber}_{fromDate:ddMMyyyy}_{toDate:ddMMyyyy}_{(complete ? "Complete" : "Partial")}.csv";
        }

        protected override async Task ValidateInternalAsync<T>(Model.Interface.FileDownloadRequestCreateExtendedDto<T> requestPayload, FileRequestDownload result)
        {
            // The pattern both casts the request and rejects every other DTO type.
            if (requestPayload.Request is not Model.Interface.FileDownloadRequestCreateDto request)
            {
                throw new ArgumentException("Request is invalid");
            }


            if (requestPayload.AccountId == null)
                throw new ArgumentException("Account id is required");

            // The account is loaded before the dates are checked, so an unknown account fails
            // first even when the range is also bad.
            var account = await this.GetAccount(requestPayload.AccountId);

            // DateTime.MinValue counts as not supplied, and equal from and to dates are allowed.
            if (request.FromDate == DateTime.MinValue || request.ToDate == DateTime.MinValue || request.ToDate < request.FromDate)
                throw new ArgumentException("Date range is invalid");

            if (GetMonths(request.FromDate, request.ToDate).Count > MAXMONTHS)
                throw new ArgumentException($"Date range is too large - max number of months is {MAXMONTHS}");

            // The name must be set before the cache lookup, because that lookup is by name.
            result.Name = ParentName(requestPayload.RequestType, account.AccountNumber!, request.FromDate, request.ToDate, true);

            // useCache is true when the cache may be used: the caller did not set
            // NoCache and the provider supports caching. A true value here means a cache lookup
            // happens and the time estimate comes from GetEstimatedTime.
            var useCache = !requestPayload.Request.NoCache && this.CacheSupported;
            if (useCache)
            {
                // On a hit the request returns already Completed, with no estimate and no
                // children, and ProcessRequestAsync later takes its early return for Completed.
                var file = await this.Parent!.Dependencies.Database.GetFile(result.Name);
                if (file != null)
                {
                    result.FromExistingFile = true;
                    result.FileId = file.FileId;
                    result.Status = FileDownloadStatus.Completed;
                    result.LastUpdated = DateTime.UtcNow;
                    result.File = file;
                    return;
                }
            }

            // A site is kept when its active period overlaps the range, with both ends inclusive,
            // so a site that ends on FromDate still counts.
            var sites = (await this.Parent!.Dependencies.Database.GetChildrenByHierarchy(result)).Where(x => x.ActualStartDate <= request.ToDate && x.ActualEndDate >= request.FromDate).ToList();

            // The site list only feeds the estimate when the cache is not used.
            result.TimeEstimatedSeconds = useCache == true ? await this.GetEstimatedTime(result) : sites.Count * this.EstimatedTimeForNewFile;

            if (CreateRequestsInValidateStage == true)
            {
                await this.CreateChildRequests(result);
            }
        }

        private async Task<Account> GetAccount(int? accountId)
        {
            // A null id becomes 0 and is looked up like any other id.
            return await this.GetAccount(accountId ?? 0);
        }

        private async Task<Account> GetAccount(int accountId)
        {
            // A missing account raises ArgumentException, the same type as the other validation
            // failures.
            return await this.Parent!.Dependencies.Database.GetAccount(accountId, AllChildren) ?? throw new ArgumentException($"Account {accountId} not found");
        }

        protected static List<DateTime> GetMonths(DateTime fromDate, DateTime toDate)
        {
            var months = new List<DateTime>();

            // Each step adds one month to the previous date, and AddMonths keeps the day within
            // the month, so a start on the 31st goes to the 28th or 29th of February and stays on
            // that day afterwards.
            for (var date = fromDate; date <= toDate; date = date.AddMonths(1))
            {
                months.Add(date);
            }

            return months;
        }

        internal override async Task<List<int>> GetSubTasksAsync(FileRequestDownload request)
        {
            // Existing children are returned as they are, so repeated calls do not create them
            // again.
            if (request.ChildRequests.Count > 0)
                return request.ChildRequests.Select(x => x.FileRequestId).ToList();
            await this.CreateChildRequests(request);
            // The ids are read only after this save.
            await this.Parent!.Dependencies.Database.SaveFileRequest(request, true);
            return request.ChildRequests.Select(x => x.FileRequestId).ToList();
        }

        internal override async Task<ProcessRequestsResult> ProcessRequestAsync(FileRequestDownload request)
        {
            // A Completed or DirectoryOnly request does no file work here.
            if (request.Status == FileDownloadStatus.Completed || request.DirectoryOnly == true)
            {
                // Children without a file of its own, or DirectoryOnly, give ChildFilesOnly, while
                // a cache hit with FileId set gives CompletedFromExistingFile.
                return (request.FileId == null || request.DirectoryOnly == true) && request.ChildRequests.Count > 0 ? new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedChildFilesOnly) : new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFromExistingFile);
            }

            // A request that is not zipped produces one CSV, and any failure is stored on the
            // request instead of being thrown.
            if (request.ZippedContainer == false)
            {
                try
                {
                    var file = await this.CreateFile(request);
                    if (file == null)
                    {
                        return new ProcessRequestsResult(ProcessRequestResultOutcome.RequestNotRequiredOrCancelled);
                    }
                    request.File = file;
                    request.LastUpdated = DateTime.UtcNow;
                    request.Status = FileDownloadStatus.Completed;
                    request.Name = file.FileName ?? string.Empty;
                    return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated);
                }
                catch (Exception ex)
                {
                    request.ErrorMessage = ex.Message ?? string.Empty;
                    request.Status = FileDownloadStatus.Failed;
                    request.LastUpdated = DateTime.UtcNow;
                    return new ProcessRequestsResult(ProcessRequestResultOutcome.Failed);
                }
            }

            // CombineFiles marks the request Failed and rethrows on error, so its exceptions leave
            // this method.
            request.File = await this.CombineFiles(request);

            return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated);
        }

        internal async Task<PortalFile?> CreateFile(FileRequestDownload request)
        {
            var (payload, DataComplete) = await this.CreateCsvPayload(request);

            if (String.IsNullOrWhiteSpace(payload))
            {
                return null;
            }

            // The Container below takes this value when it is not null and falls back to meterdata
            // otherwise.
            var org = this.Parent!.Dependencies.Database.GetOrg(request.OrgId);

            var result = new PortalFile
            {
                FileName = this.ChildName(request.RequestType, request.Account?.AccountNumber ?? String.Empty, request.FromDate!.Value, request.ToDate!.Value, DataComplete),
                DataComplete = DataComplete,
                ContentType = "text/csv",
                LastStatusUpdateUtc = DateTime.UtcNow,
                Container = org != null ? org : "meterdata",
                Direction = FileDirection.Download,
                Format = "csv",
                Location = $"meterdata/{request.RequestType}/{request.Account?.AccountNumber ?? "general"}",
                OrgId = request.OrgId,
                UserId = request.UserId,
                DownloadToken = General.GenerateRandomString(30)
            };
            // The text is stored before the file is returned, so the caller only gets a file whose
            // content was written.
            await this.Parent!.Dependencies.Storage.WriteTextFile(result, payload);

            return result;
        }

        internal async Task<List<FileRequestDownload>> EnsureAllChildRequestsLoad(FileRequestDownload request)
        {
            // Children are read from the database by FileRequestId instead of from
            // request.ChildRequests in memory.
            return await this.Parent!.Dependencies.Database.GetChildrenRequests(request.FileRequestId);
        }

        internal async Task<PortalFile?> CombineFiles(FileRequestDownload request)
        {
            var org = this.Parent!.Dependencies.Database.GetOrg(request.OrgId);

            var result = new PortalFile
            {
                FileName = request.Name ?? string.Empty,
                ContentType = "application/zip",
                LastStatusUpdateUtc = DateTime.UtcNow,
                Container = org != null ? org : "meterdata",
                Direction = FileDirection.Download,
                Format = "zip",
                Location = $"meterdata/{request.RequestType}/{request.Account?.AccountNumber ?? "general"}",
                OrgId = request.OrgId,
                UserId = request.UserId,
                DownloadToken = General.GenerateRandomString(30)
            };

            try
            {
                var childRequest = await EnsureAllChildRequestsLoad(request);
                // All returns true on an empty list, so a request with no children gets a Complete
                // name, and one incomplete child makes the zip Partial.
                var all = childRequest.All(x => x.File?.DataComplete == true);
                result.DataComplete = all;
                result.FileName = this.ParentName(request.RequestType, request.Account?.AccountNumber ?? string.Empty, request.FromDate!.Value, request.ToDate!.Value, all);
                // The request takes the final name so that both carry the same Complete or Partial
                // suffix.
                request.Name = result.FileName ?? string.Empty;
                // Each entry pairs the ZipFilePath of a child with its file, which may be null.
                var allChildFiles = childRequest.Select(n => new ValueTuple<string, PortalFile?>(n.ZipFilePath, n.File)).ToList();
                await this.Parent!.Dependencies.Storage.ArchiveFile(result, allChildFiles);
                return result;
            }
            catch (Exception)
            {
                // The request and the unsaved file are both marked failed before the exception is
                // rethrown.
                request.ErrorMessage = "Failed to create zip file";
                request.Status = FileDownloadStatus.Failed;
                result.Error = "Failed to create zip file";
                result.Status = "Failed";
                result.LastStatusUpdateUtc = DateTime.UtcNow;
                result.DataComplete = false;
                throw;
            }
        }

        public virtual string UpdateZipPath(string parentAccountNumber, FileRequestDownload request, List<Account> allChildAccounts)
        {
            // Without an account the path is meterdata/type/general; with one the parent number is
            // put first, so parent P, type X and account A give meterdata/P/X/A.
            if (request.Account == null)
            {
                return $"meterdata/{request.RequestType}/{request.Account?.AccountNumber ?? "general"}";
            }
            else
            {
                return $"meterdata/{parentAccountNumber}/{request.RequestType}/{request.Account?.AccountNumber}";
            }
        }

        protected override FileRequestDownload InitResult<T>(Model.Interface.FileDownloadRequestCreateExtendedDto<T> request)
        {
            // With as, any other DTO type leaves FromDate and ToDate null, and
            // ValidateInternalAsync rejects such requests.
            var createRequest = request.Request as Model.Interface.FileDownloadRequestCreateDto;
            // Each new request starts in Validating with an empty child list, and both timestamps
            // are set to the current UTC time.
            return new FileRequestDownload
            {
                AccountId = request.AccountId,
                FromDate = createRequest?.FromDate,
                ToDate = createRequest?.ToDate,
                RequestType = request.RequestType,
                UserId = request.UserId,
                NoCache = request.Request.NoCache,
                ValidateOnly = request.Request.ValidateOnly,
                Status = FileDownloadStatus.Validating,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                OrgId = request.OrgId,
                ChildRequests = new List<FileRequestDownload>(),
            };
        }
    }
}
