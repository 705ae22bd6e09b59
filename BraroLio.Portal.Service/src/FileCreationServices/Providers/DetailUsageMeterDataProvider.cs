/*
 * Builds detail usage CSV downloads for one account over a date range. Validation checks the
 * request and account, names the file, stores the user request as JSON and estimates 60 seconds
 * per monthly range. GetSubTasksAsync turns the request into a zipped parent with one child per
 * monthly range and saves them together. ProcessRequestAsync builds each child's CSV from the
 * interval meter data service. For the parent, it instead reads the children's files and joins
 * them into one CSV that keeps a single header.
 */
using Common.Exceptions;
using System.Text;
using System.Text.Json;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Portal.Service.DataServices;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

public class DetailUsageMeterDataProvider : FileRequestProvider
{
    /// <summary>
    /// Seconds allowed per monthly range, used both for the parent's total and for each child's own
    /// estimate.
    /// </summary>
    private const int EstimatedProcessingTime = 60;

    protected override async Task ValidateInternalAsync<T>(FileDownloadRequestCreateExtendedDto<T> requestPayload, FileRequestDownload result)
    {
        // The pattern both checks the payload type and binds the typed request used for the date
        // checks and serialization below.
        if (requestPayload.Request is not DetailUsageDownloadModel request)
        {
            throw new ArgumentException("Request is invalid");
        }

        if (!requestPayload.AccountId.HasValue)
        {
            throw new ArgumentException("Account id is required");
        }

        // The account is looked up before the dates are checked, so an unknown account fails first
        // with "not found".
        var account = await GetAccount(requestPayload.AccountId.Value);

        // DateTime.MinValue is treated as an unset date; a single-day range is accepted because
        // only ToDate earlier than FromDate is rejected.
        if (request.FromDate == DateTime.MinValue || request.ToDate == DateTime.MinValue || request.ToDate < request.FromDate)
        {
            throw new ArgumentException("Date range is invalid");
        }

        result.FromDate = request.FromDate;
        result.ToDate = request.ToDate;
        result.Name = $"{requestPayload.RequestType}_{account.AccountNumber}_{request.FromDate:yyyyMMdd}_{request.ToDate:yyyyMMdd}.csv";
        // The whole user request is kept as JSON so each child can carry it and CreateCsvPayload
        // can recover the resolution and value settings later.
        result.AdditionalInformation = JsonSerializer.Serialize(request);
        result.NumberOfParallel = 1;

        var monthRanges = GetDateTimeRange(request.FromDate, request.ToDate);
        var count = monthRanges.Count;

        // Example: mid-March to mid-May gives three ranges (part of March, all of April, part of
        // May), so 3 * 60 = 180 seconds.
        result.TimeEstimatedSeconds = count * EstimatedProcessingTime;
    }

    internal override Task<int> GetEstimatedTime(FileRequestDownload request)
    {
        // Returns the estimate stored during validation, or 0 if none was stored.
        return Task.FromResult(request.TimeEstimatedSeconds.GetValueOrDefault());
    }

    internal override async Task<List<int>> GetSubTasksAsync(FileRequestDownload request)
    {
        request.ZippedContainer = true; // Return result as zip file

        // Relies on validation having set both dates; .Value throws if either is null.
        var monthRanges = GetDateTimeRange(request.FromDate.Value, request.ToDate.Value);
        foreach (var range in monthRanges)
        {
            // Each child covers one monthly range and is not zipped, so ProcessRequestAsync sends
            // it down the single CSV path; ParentFileRequestId links it back to this request.
            var childRequest = new FileRequestDownload
            {
                AccountId = request.AccountId,
                Account = request.Account,
                FromDate = range.start,
                ToDate = range.end,
                RequestType = FileRequestType.DetailUsageDownload,
                UserId = request.UserId,
                NoCache = request.NoCache,
                ValidateOnly = false,
                Status = FileDownloadStatus.Unprocessed,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                ChildRequests = [],
                TimeEstimatedSeconds = EstimatedProcessingTime,
                Name = $"{FileRequestType.DetailUsageDownload}_{request.Account?.AccountNumber}_{range.start:yyyyMMdd}_{range.end:yyyyMMdd}.csv",
                DirectoryOnly = false,
                ZippedContainer = false,
                ParentFileRequestId = request.FileRequestId,
                OrgId = request.OrgId,
                AdditionalInformation = request.AdditionalInformation // Pass down the additional information, which includes the download request from user
            };

            request.ChildRequests.Add(childRequest);
        }

        // The parent is saved with its new children, and the child ids are read only after this
        // save.
        await Parent.Dependencies.Database.SaveFileRequest(request, false);
        return request.ChildRequests.Select(n => n.FileRequestId).ToList();
    }

    internal override async Task<ProcessRequestsResult> ProcessRequestAsync(FileRequestDownload request)
    {
        if (request.Status == FileDownloadStatus.Completed)
        {
            // A completed request with no file of its own but with children reports that only the
            // child files exist.
            return !request.FileId.HasValue && request.ChildRequests.Count > 0
                ? new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedChildFilesOnly)
                : new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFromExistingFile);
        }

        // Children build their own CSV here; the zipped parent goes to the else branch and
        // combines the children's files.
        if (!request.ZippedContainer)
        {
            // Create The CSV Text File 
            try
            {
                var file = await CreateFile(request);

                if (file is null)
                {
                    // CreateFile returns null when there is no account, no readable user request,
                    // or a blank payload.
                    return new ProcessRequestsResult(ProcessRequestResultOutcome.RequestNotRequiredOrCancelled);
                }

                request.File = file;

                request.LastUpdated = DateTime.UtcNow;
                request.Status = FileDownloadStatus.Completed;
                request.Name = file.FileName ?? string.Empty;

                return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated);
            }
            catch (Exception e)
            {
                // A failure is recorded on the request and returned as an outcome rather than
                // thrown.
                request.ErrorMessage = e.Message ?? string.Empty;
                request.Status = FileDownloadStatus.Failed;
                request.LastUpdated = DateTime.UtcNow;
                return new ProcessRequestsResult(ProcessRequestResultOutcome.Failed);
            }
        }
        else
        {
            // Unlike the child path, exceptions from CombineFiles are not caught here;
            // CombineFiles marks the request failed and rethrows.
            request.File = await CombineFiles(request);
            return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated);
        }
    }

    internal async Task<PortalFile?> CreateFile(FileRequestDownload request)
    {
        var payload = await CreateCsvPayload(request);

        if (string.IsNullOrWhiteSpace(payload))
        {
            return null;
        }

        // The org value becomes the storage container, with "accounts" used when it is blank.
        var org = Parent.Dependencies.Database.GetOrg(request.OrgId);

        var file = new PortalFile
        {
            FileName = request.Name,
            DataComplete = true,
            ContentType = "text/csv",
            LastStatusUpdateUtc = DateTime.UtcNow,
            Container = !string.IsNullOrWhiteSpace(org) ? org : "accounts",
            Direction = FileDirection.Download,
            Format = "csv",
            Location = $"accounts/{request.RequestType}/{request.Account?.AccountNumber ?? "general"}",
            OrgId = request.OrgId,
            UserId = request.UserId,
            DownloadToken = General.GenerateRandomString(30)
        };

        await Parent.Dependencies.Storage.WriteTextFile(file, payload);

        return file;
    }

    private async Task<PortalFile> CombineFiles(FileRequestDownload request)
    {
        var org = Parent.Dependencies.Database.GetOrg(request.OrgId);

        var file = new PortalFile
        {
            FileName = request.Name ?? string.Empty,
            ContentType = "text/csv",
            LastStatusUpdateUtc = DateTime.UtcNow,
            Container = !string.IsNullOrWhiteSpace(org) ? org : "accounts",
            Direction = FileDirection.Download,
            Format = "csv",
            Location = "accounts/" + (request.Account?.AccountNumber ?? "general") + "/combined",
            OrgId = request.OrgId,
            UserId = request.UserId,
            DownloadToken = General.GenerateRandomString(30)
        };

        try
        {
            var subFiles = await Parent.Dependencies.Database.GetChildrenRequests(request.FileRequestId);
            // The combined file is marked complete only if every child has a file flagged
            // complete, and a child without a file counts as incomplete. An empty child list gives
            // true.
            var dataComplete = subFiles.All(x => x.File?.DataComplete ?? false);
            file.DataComplete = dataComplete;

            var finalPayload = await GetCombinedCsvFileContent(subFiles);
            await Parent.Dependencies.Storage.WriteTextFile(file, finalPayload);
            return file;
        }
        catch (Exception)
        {
            // The request and file are marked failed before rethrowing, so the caller sees the
            // failed state on the objects it holds.
            request.ErrorMessage = "Failed to create zip file";
            request.Status = FileDownloadStatus.Failed;
            file.Error = "Failed to create zip file";
            file.Status = "Failed";
            file.LastStatusUpdateUtc = DateTime.UtcNow;
            file.DataComplete = false;
            throw;
        }
    }

    private async Task<string> GetCombinedCsvFileContent(List<FileRequestDownload> subFiles)
    {
        // Children without a file are skipped, so their months are missing from the combined CSV.
        var files = subFiles.Select(n => n.File).Where(n => n != null).ToList();
        var allFileContent = new List<string>();
        foreach (var file in files)
        {
            var stream = await Parent.Dependencies.Storage.ReadStream(file!, true);
            using var ms = new MemoryStream();
            await stream.CopyToAsync(ms);
            var csvPayload = Encoding.UTF8.GetString(ms.ToArray());
            allFileContent.Add(csvPayload);
        }

        if (allFileContent.Count == 0)
        {
            return string.Empty;
        }

        // The first file keeps its header and every later file drops its first line. Example:
        // "H\nA", "H\nB" and "H\nC" become "H\nA\nB\nC".
        for (var i = 1; i < allFileContent.Count; i++)
        {
            var eachCsvContent = allFileContent[i].Split(Environment.NewLine).ToList();
            eachCsvContent.RemoveAt(0);
            allFileContent[i] = string.Join(Environment.NewLine, eachCsvContent);
        }

        var finalPayload = string.Join(Environment.NewLine, allFileContent);

        return finalPayload;
    }

    private async Task<string> CreateCsvPayload(FileRequestDownload request)
    {
        var payload = string.Empty;

        // With no account, the empty payload makes CreateFile return null.
        if (!request.AccountId.HasValue)
        {
            return payload;
        }

        // JsonSerializer throws on an empty string, so a missing AdditionalInformation surfaces as
        // an exception, which ProcessRequestAsync records as a failure.
        var downloadInfo = JsonSerializer.Deserialize<DetailUsageDownloadModel>(request.AdditionalInformation ?? string.Empty);

        if (downloadInfo == null)
        {
            return payload;
        }

        // Query dates come from the child's own monthly FromDate and ToDate, falling back to the
        // deserialized user request when they are not set.
        var query = ProcessQuery(request, downloadInfo);

        // The data service is chosen by the org code and the "IntervalMeterData" name, and is
        // given the query built above.
        var dataService = Parent.Dependencies.DataServiceRegister.Service(request.Org.OrgCode, "IntervalMeterData", query);

        var dataResult = await dataService.GetData(DataServiceRegister.NoSecurityProvider);

        var csvStream = dataService.ExportAsCsv(dataResult);

        payload = Encoding.UTF8.GetString(csvStream.ToArray());

        return payload;
    }

    /// <summary>
    /// Builds the data service query: the account number, the dates formatted as yyyy-MM-dd, the
    /// resolution period and size, and the requested values.
    /// </summary>
    private Dictionary<string, Microsoft.Extensions.Primitives.StringValues> ProcessQuery(FileRequestDownload request, DetailUsageDownloadModel model)
    {
        return new()
        {
            { "Account", request.Account.AccountNumber },
            { "FromDate", (request.FromDate ?? model.FromDate).ToString("yyyy-MM-dd")},
            { "ToDate", (request.ToDate ?? model.ToDate).ToString("yyyy-MM-dd")},
            { "Period", model.ResolutionPeriod.ToString() },
            { "Size", model.ResolutionSize.ToString() },
            { "Values", model.Values },
        };
    }

    protected override FileRequestDownload InitResult<T>(FileDownloadRequestCreateExtendedDto<T> request)
    {
        if (request.Request == null)
        {
            throw new AlsalioArgumentException("Invalid request type");
        }

        return new FileRequestDownload
        {
            AccountId = request.AccountId,
            RequestType = request.RequestType,
            UserId = request.UserId,
            NoCache = true,
            ValidateOnly = request.Request.ValidateOnly,
            Status = FileDownloadStatus.Unprocessed,
            Started = DateTime.UtcNow,
            LastUpdated = DateTime.UtcNow,
            OrgId = request.OrgId,
            ChildRequests = []
        };

    }

    private async Task<Account> GetAccount(int accountId)
    {
        // Get the account details
        return (await Parent.Dependencies.Database.GetAccount(accountId, 0)) ?? throw new ArgumentException($"Account {accountId} not found");
    }

    /// <summary>
    /// Splits an inclusive date range into pieces that do not cross a month boundary. If fromDate
    /// is later than toDate, the list is empty.
    /// </summary>
    public static List<(DateTime start, DateTime end)> GetDateTimeRange(DateTime fromDate, DateTime toDate)
    {
        var result = new List<(DateTime start, DateTime end)>();
        var currentStart = fromDate;

        while (currentStart <= toDate)
        {
            var currentEnd = currentStart.EndOfMonth();
            // The last piece is cut at toDate, so the final month may be partial.
            if (currentEnd > toDate)
            {
                currentEnd = toDate;
            }

            result.Add((currentStart, currentEnd));

            // The next piece starts at the start of the month after the current piece's end.
            currentStart = currentEnd.AddMonths(1).StartOfMonth();
        }

        return result;
    }
}
