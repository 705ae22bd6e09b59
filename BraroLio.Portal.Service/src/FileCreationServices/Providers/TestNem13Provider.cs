/*
 * Test NEM13 provider: the payload is just the account number, and child requests are built for
 * each qualifying account in the parent's hierarchy. Each child is a NEM13 HHR request over the
 * parent's date range, reused from an existing file when caching allows, and the parent's status
 * and time estimate are then rolled up from its children.
 */
using System.Linq;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

internal class TestNem13Provider : Nem13Provider
{
    internal override async Task<(string, bool)> CreateCsvPayload(FileRequestDownload request)
    {
        await Task.Delay(0);
        // Without an account, a string of ten asterisks is returned as the reference.
        string reference = request.Account?.AccountNumber ?? new string('*', 10);
        // True only for whole calendar months: 1 Mar to 31 Mar gives true because 31 Mar plus a
        // day is the 1st, while 1 Mar to 30 Mar gives false.
        bool hasCache = request.FromDate!.Value.Day == 1 && request.ToDate!.Value.AddDays(1).Day == 1;
        
        return (reference, hasCache);
    }
    
    internal override async Task CreateChildRequests(FileRequestDownload request)
    {
        request.ZippedContainer = true;
        var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);

        // Keeps accounts active at some point in the range whose account number appears in the
        // Path of exactly one hierarchy account.
        var qualifiedAccounts = hierarchyAccounts
            .Where(x => x.ActualStartDate <= request.ToDate!.Value && x.ActualEndDate >= request.FromDate)
            .Where(x => hierarchyAccounts.Count(n => n.Path.Contains(x.AccountNumber)) == 1)
            .ToList();

        foreach (var account in qualifiedAccounts)
        {
            var childRequest = new FileRequestDownload
            {
                AccountId = account.AccountId,
                Account = account,
                FromDate = request.FromDate!.Value,
                ToDate = request.ToDate!.Value,
                RequestType = FileRequestType.Nem13Hhr,
                UserId = request.UserId!.Value,
                NoCache = request.NoCache,
                ValidateOnly = false,
                Status = FileDownloadStatus.NotBegun,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                ChildRequests = [],
                TimeEstimatedSeconds = EstimatedTimeForNewFile,
                Name = ChildName(FileRequestType.Nem13Hhr, account.AccountNumber, request.FromDate!.Value, request.ToDate!.Value, true),
                DirectoryOnly = false,
                ZippedContainer = false,
                ParentFileRequestId = request.FileRequestId,
                OrgId = request.OrgId,
            };
            
            // This provider's UpdateZipPath returns an empty string, so children start with an
            // empty zip path.
            childRequest.ZipFilePath = UpdateZipPath(request.Account.AccountNumber, childRequest, qualifiedAccounts);
            
            // A file already stored under the child's name marks the child Complete with that file
            // id and zero estimated time.
            if (!request.NoCache && CacheSupported)
            {
                var cachedRequest = await Parent.Dependencies.Database.GetFile(childRequest.Name);
                if (cachedRequest != null)
                {
                    childRequest.FromExistingFile = true;
                    childRequest.FileId = cachedRequest.FileId;
                    childRequest.Status = FileDownloadStatus.Complete;
                    childRequest.FromExistingFile = true;
                    childRequest.TimeEstimatedSeconds = 0;
                }
            }
            
            request.ChildRequests.Add(childRequest);
        }
        if (request.ChildRequests.Count > 0)
        {
            if (request.ChildRequests.All(x => x.Status == FileDownloadStatus.Complete))
            {
                request.Status = FileDownloadStatus.Complete;
            }
            else
            {
                request.Status = FileDownloadStatus.NotBegun;
            }
        }
        // Example: one cached child and one new child give EstimatedTimeForNewFile plus
        // EstimatedTimeForExistingFile.
        request.TimeEstimatedSeconds = request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
    }
    
    public override string UpdateZipPath(string parentAccountNumber, FileRequestDownload request, List<Account> allChildAccounts)
    {
        return string.Empty;
    }
}
