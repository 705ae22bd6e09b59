using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers
{
    /// <summary>
    /// Test version of NEM12 data
    /// </summary>
    internal class TestNem12Provider : Nem12Provider
    {
        internal override async Task<(string, bool)> CreateCsvPayload(FileRequestDownload request)
        {
            // Completes synchronously; this only satisfies the async signature.
            await Task.Delay(0);
            // The payload is only the account number, or ten asterisks when there is no account.
            string accountNumber = request.Account?.AccountNumber ?? new string('*', 10);
            // Complete only when the range starts on the 1st and ends on the last day of a month.
            // For example, a ToDate of 30 April plus one day is 1 May, giving day 1.
            var complete = request.FromDate!.Value.Day == 1 && request.ToDate!.Value.AddDays(1).Day == 1;
            return (accountNumber, complete);
        }

        /// <summary>
        /// when more than one account is exported, the child files are placed in a folder named after the month
        /// </summary>
        /// <param name="parentAccountNumber"></param>
        /// <param name="request"></param>
        /// <param name="allChildAccounts"></param>
        /// <returns></returns>
        public override string UpdateZipPath(string parentAccountNumber, FileRequestDownload request, List<Account> allChildAccounts)
        {
            // The count is taken over all eligible accounts, not those active in this month.
            if (allChildAccounts.Count > 1)
            {
                // The folder name uses the current culture's month abbreviation plus a two-digit
                // year.
                return request.FromDate!.Value.ToString("MMMyy");
            }
            return string.Empty;
        }

        /// <summary>
        /// We first get a list of all children of this file request.  Then we 
        /// create child requests for each month and each of the hierachy accounts that exist in that month.
        /// Then we check the cache for any existing files
        /// Finally we update the request status depending on if there are children 
        /// </summary>
        /// <param name="request"></param>
        internal override async Task CreateChildRequests(FileRequestDownload request)
        {
            request.ZippedContainer = true;
            // With no months the method returns without changing status, children or the estimate.
            List<DateTime> months = AccountCsvSiteBasedProvider.GetMonths(request.FromDate!.Value, request.ToDate!.Value);
            if (months.Count == 0)
            {
                return;
            }
            var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);
            // determine which accounts to export
            var accts = hierarchyAccounts.Where(x => hierarchyAccounts.Count(n => n.Path.Contains(x.AccountNumber)) == 1).ToList();
            foreach (var m in months)
            {
                // Clips each month to the request range. For example, 15 March to 10 May gives
                // 15–31 March, all of April and 1–10 May.
                var fromDate = m.Date < request.FromDate.Value ? request.FromDate.Value : m;
                var toDate = m.Date.AddMonths(1).AddDays(-1) > request.ToDate.Value ? request.ToDate.Value : m.Date.AddMonths(1).AddDays(-1);
                if (fromDate > toDate)
                {
                    continue;
                }
                // determine which accounts to export
                var listAccounts = accts.Where(x => x.ActualStartDate <= toDate && x.ActualEndDate >= fromDate).ToList();
                foreach (var child in listAccounts)
                {
                    // make the child request, no user required.
                    var childRequest = new FileRequestDownload
                    {
                        AccountId = child.AccountId,
                        Account = child,
                        FromDate = fromDate,
                        ToDate = toDate,
                        RequestType = FileRequestType.NEM12,
                        UserId = request.UserId,
                        NoCache = request.NoCache,
                        ValidateOnly = false,
                        Status = FileDownloadStatus.New,
                        Started = DateTime.UtcNow,
                        LastUpdated = DateTime.UtcNow,
                        ChildRequests = [],
                        TimeEstimatedSeconds = EstimatedTimeForNewFile,
                        Name = ChildName(FileRequestType.NEM12, child.AccountNumber, fromDate, toDate, true),
                        DirectoryOnly = false,
                        ZippedContainer = false,
                        ParentFileRequestId = request.FileRequestId,
                        OrgId = request.OrgId
                    };
                    childRequest.ZipFilePath = UpdateZipPath(request.Account!.AccountNumber, childRequest, accts);
                    // if we're not ignoring the cache then check for files in the cache to match and mark those child requests as done
                    if (!request.NoCache && CacheSupported)
                    {
                        // One database lookup per child, unlike the batched lookup in the NEM13
                        // provider.
                        var cacheFile = await Parent.Dependencies.Database.GetFile(childRequest.Name!);
                        if (cacheFile != null)
                        {
                            childRequest.FromExistingFile = true;
                            childRequest.FileId = cacheFile.FileId;
                            childRequest.Status = FileDownloadStatus.Ready;
                            childRequest.FromExistingFile = true;
                            childRequest.TimeEstimatedSeconds = 0;
                        }
                    }
                    request.ChildRequests.Add(childRequest);
                }
                // if we have any child requests
                if (request.ChildRequests.Count > 0)
                {
                    // if all or them are done then mark the parent as done
                    if (request.ChildRequests.All(x => x.Status == FileDownloadStatus.Ready))
                    {
                        // Re-evaluated after each month over all children so far, so the final
                        // value covers every month.
                        request.Status = FileDownloadStatus.Ready;
                    }
                    else // ... otherwise, mark it as new
                    {
                        request.Status = FileDownloadStatus.New;
                    }
                }
            }
            // The parent adds one EstimatedTimeForExistingFile on top of its children's times.
            request.TimeEstimatedSeconds = request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
        }
    }
}
