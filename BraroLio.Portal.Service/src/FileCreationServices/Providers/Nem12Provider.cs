/*
 * Builds NEM12 meter data CSV for one account and date range, and splits a larger request into
 * child requests, one per month and account. CreateCsvPayload loads the account's meter reads and
 * passes them to ProcessIntervalReads. That method writes a 100 header, a 200 row per distinct
 * channel, a 300 row of interval values per day, 400 rows for days of mixed quality, and a closing
 * 900 row, while tracking whether the data is complete. CreateChildRequests and GetEstimatedTime
 * walk the same month windows and account filter. The first builds queued or cached children under
 * the parent; the second only sums a time estimate.
 */
using System.Text;
using System.Text.Json;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

// ReSharper disable once InconsistentNaming
internal class Nem12Provider : BaseNem1213Provider
{
    /// <summary>
    /// Returns the CSV text and a completeness flag. Without an AccountId nothing is read and the
    /// result is empty and incomplete. FromDate and ToDate must have values, since they are
    /// dereferenced directly.
    /// </summary>
    internal override async Task<(string, bool)> CreateCsvPayload(FileRequestDownload request)
    {
        var content = string.Empty;
        var complete = true;
        // Queue a file using Actual date for Account.
        if (!request.AccountId.HasValue) return (content, false);

		// Get the period file data between the dates (it's already filtered by account)
		var mtrData =
            await Parent.Dependencies.MeterData.GetMeterData(request.AccountId.Value, request.FromDate.Value,
                request.ToDate.Value);
        // UTC shifted by ten hours. This one value stamps the two trailing date-time fields of
        // every 300 row, so all days in the file carry the same stamp.
        var timeStamp = DateTime.UtcNow.AddHours(10);

        #region Interval File Processing
        (var newContent, var newComplete) = ProcessIntervalReads(request, mtrData, timeStamp);
        content += newContent;
        // Folding with &= means any incomplete section marks the whole payload incomplete.
        complete &= newComplete;
        #endregion

        return (content, complete);
    }

    private (string, bool) ProcessIntervalReads(FileRequestDownload request, IEnumerable<MeterRead> mtrData, DateTime timeStamp)
    {
        var content = string.Empty;
        var complete = true;

        // Prefill complete list of dates
        var missingDays = new List<DateTime>();
        // Template of every calendar day from the FromDate to the ToDate. For example, 15 Mar to
        // 10 May gives 15 Mar to 10 May. Any day left in this list after removal marks the file
        // incomplete.
        for (var d = request.FromDate.Value.Date;
             d <= request.ToDate.Value.Date;
             d = d.AddDays(1)) missingDays.Add(d);

        // Only Index reads inside the full date-time range are used, ordered by read date so later
        // grouping and stable sorting keep time order.
        var periodFileData = mtrData.Where(x => x.ReadTypeEnum == MeterRead_ReadType.Index &&
                                                x.ReadDate >= request.FromDate && x.ReadDate <= request.ToDate)
            .OrderBy(x => x.ReadDate).ToList();

        // When no read passes the filter, no header, 200, 300 or 900 row is written and the
        // content stays empty.
        if (periodFileData.Any())
        {
            // Remove all dates containing period data
            foreach (var dt in periodFileData.Select(x => x.ReadDate.Date).Distinct()) missingDays.Remove(dt);

            // If all templated dates are not in the period file data then the process marks all templated missing dates as estimated '2'
            if (missingDays.Count != 0) complete = false;

            var builder = new StringBuilder();
            // The header takes its own clock reading, formatted to the minute, separate from the
            // per-day timeStamp.
            builder.AppendLine(
                $"100,NEM12,{DateTime.UtcNow.AddHours(10):yyyyMMddHHmm},{request.Org.OrgCode},{request.Account?.AccountNumber}");

            //Order them - make sure they are sorted by register then channel)
            var channels = periodFileData.Select(x =>
                new
                {
                    Nmi = x.SiteCode.ToUpper(),
                    RegisterId = x.RegisterId,
                    NmiSuffix = x.Channel,
                    MdmDataStreamIdentifier = x.Channel,
                    SerialNumber = x.SerialNumber,
                    Uom = x.Uom,
                    Interval = x.Interval
                }).Distinct().ToList();


            var separator = "";
            var suffixes = new List<string>();
            // Every channel's suffix, upper-cased and sorted, is joined with no separator. For
            // example, channels E1, B1 and E1 on different registers give B1E1E1. This same string
            // goes into every 200 row.
            suffixes.AddRange(channels.Select(x => x.NmiSuffix.ToUpper()).Order());
            var suffixForMDSI = String.Join(separator, suffixes.ToArray());

            // Channels are distinct combinations of site, register, suffix, serial, unit and
            // interval, in the order their first read appears.
            foreach (var channel in channels)
            {
                builder.AppendLine(
                    $"200,{channel.Nmi},{suffixForMDSI},{channel.RegisterId},{channel.NmiSuffix},{channel.MdmDataStreamIdentifier},{channel.SerialNumber},{channel.Uom},{channel.Interval},");

                // READ in order
                var readDays = periodFileData.Where(x => x.SiteCode.Equals(channel.Nmi,
                                                             StringComparison.CurrentCultureIgnoreCase) &&
                                                         x.RegisterId == channel.RegisterId &&
                                                         x.Channel == channel.NmiSuffix &&
                                                         x.SerialNumber == channel.SerialNumber && x.Uom == channel.Uom &&
                                                         x.Interval == channel.Interval)
                    .ToList().GroupBy(x => x.ReadDate.Date)
                    .Select(x => new
                    {
                        ReadDate = x.Key,
                        MinQ = x.Min(y => y.ReadQuality),
                        MaxQ = x.Max(y => y.ReadQuality),
                        MaxMethod = x.Max(y => y.ReadMethod),
                        MaxReason = x.Max(y => y.ReadReason),
                        ChildData = x
                    }).OrderBy(x => x.ReadDate).ToList();

                // Days come only from this channel's own reads, so a day without reads for the
                // channel gets no 300 row.
                foreach (var day in readDays)
                {
                    builder.Append($"300,{day.ReadDate:yyyyMMdd},");

                    // Period maps time of day to a 1-based interval index using integer division.
                    // With a 30-minute interval, 00:00 gives 1 and 13:45 gives 1 + 825/30 = 28.
                    // Values are written as absolute amounts.
                    var intervalData = day.ChildData
                        .Select(x => new
                        {
                            Value = Math.Abs(x.ReadValue),
                            Period = 1 + (x.ReadTime.Hour * 60 + x.ReadTime.Minute) / channel.Interval,
                            x.ReadQuality,
                            x.ReadMethod,
                            x.ReadReason,
                            x.Tou
                        })
                        .OrderBy(x => x.Period).ToList();

                    // There are 1440 minutes per day, giving 48 periods for 30-minute data or 96
                    // for 15-minute data. Each period writes exactly one value: 0 when no read
                    // fell in it, and only the first read when several share a period.
                    var periodsInDay = 1440 / channel.Interval;
                    for (var currentPeriod = 1; currentPeriod <= periodsInDay; currentPeriod++)
                    {
                        var period = intervalData.FirstOrDefault(x => x.Period == currentPeriod);
                        if (period != null)
                            builder.Append($"{period.Value},");
                        else
                            builder.Append("0,");
                    }

                    // Day quality comes from the highest quality and method seen. If reads within
                    // the day differ in quality, the day is marked V with reason 0 and the
                    // per-period detail moves to 400 rows.
                    var quality = MakeQuality(day.MaxQ, day.MaxMethod);
                    var reason = day.MaxReason;
                    if (day.MaxQ != day.MinQ)
                    {
                        quality = "V"; // Mark as processed estimates and actual
                        reason = 0;
                    }

                    builder.AppendLine(
                        $"{quality},{reason},,{timeStamp:yyyyMMddHHmmss},{timeStamp:yyyyMMddHHmmss}");

                    // Any day whose quality is not A makes the result incomplete.
                    if (quality != "A")
                        complete = false;

                    // These types of qualities have a 400 after them
                    if (quality == "V")
                        // Write 400 records if we find a record has differing interval remainder quality and reason codes
                        for (var currentPeriod = 1; currentPeriod <= periodsInDay; currentPeriod++)
                        {
                            var intervalReadings = intervalData.FirstOrDefault(x => x.Period == currentPeriod);
                            // Periods without a read are skipped, so they fall outside every 400
                            // range.
                            if (intervalReadings == null) continue;

                            // The run starts at the current period itself, so the loop always
                            // advances at least once. It stops at the first period that is missing
                            // or differs in quality, method or reason.
                            var nextPeriod = currentPeriod;
                            var next = intervalData.FirstOrDefault(x => x.Period == nextPeriod);

                            while (nextPeriod <= periodsInDay && next != null && next.ReadQuality == intervalReadings.ReadQuality &&
                                   next.ReadMethod == intervalReadings.ReadMethod &&
                                   next.ReadReason == intervalReadings.ReadReason)
                            {
                                nextPeriod++;
                                next = intervalData.FirstOrDefault(x => x.Period == nextPeriod);
                            }

                            quality = MakeQuality(intervalReadings.ReadQuality,
                                intervalReadings.ReadMethod);

                            // For example, if periods 1 to 3 match and 4 differs, the loop ends
                            // with nextPeriod 4 and writes 400,1,3.
                            builder.AppendLine(
                                $"400,{currentPeriod},{nextPeriod - 1},{quality},{intervalReadings.ReadReason},");

                            // Resuming at nextPeriod - 1 lets the for loop's increment land on the
                            // first period of the next run.
                            currentPeriod = nextPeriod - 1;
                        }
                }
            }

            builder.AppendLine("900");

            content = builder.ToString();
        }

        return (content, complete);
    }

    internal override async Task CreateChildRequests(FileRequestDownload request)
    {
        // The parent becomes a zip container for the children built below.
        request.ZippedContainer = true;
        var startDate = request.FromDate!.Value;
        var endDate = request.ToDate!.Value;

        var months = AccountCsvSiteBasedProvider.GetMonths(startDate, endDate);

        // No date range return nothing
        if (months.Count == 0) return;

        var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);
        // Keeps only accounts whose AccountNumber occurs, by substring match, within the Path of
        // exactly one account in the hierarchy.
        var usableAccounts = hierarchyAccounts.Where(x => hierarchyAccounts.Count(n => n.Path.Contains(x.AccountNumber)) == 1)
            .ToList();
        foreach (var month in months)
        {
            // Each month window is trimmed to the request range. The start is raised to FromDate
            // when the month begins earlier, and the end is the day before the same day next
            // month, lowered to ToDate when later.
            var fromDate = month.Date < request.FromDate.Value ? request.FromDate.Value : month;
            var toDate = month.Date.AddMonths(1).AddDays(-1) > request.ToDate.Value
                ? request.ToDate.Value
                : month.Date.AddMonths(1).AddDays(-1);

            if (fromDate > toDate) continue;

            // Create Request for each month for each account
            foreach (var part in usableAccounts.Where(x => x.ActualStartDate <= toDate && x.ActualEndDate >= fromDate)
                         .ToList())
            {
                // One child per account whose actual start and end dates overlap the window. Each
                // child is a standalone, non-zipped, queued NEM12 request linked back through
                // ParentFileRequestId.
                var thisRequest = new FileRequestDownload
                {
                    AccountId = part.AccountId,
                    Account = part,
                    FromDate = fromDate,
                    ToDate = toDate,
                    RequestType = FileRequestType.Nem12,
                    UserId = request.UserId,
                    NoCache = request.NoCache,
                    ValidateOnly = false,
                    Status = FileDownloadStatus.Queued,
                    Started = DateTime.UtcNow,
                    LastUpdated = DateTime.UtcNow,
                    ChildRequests = new List<FileRequestDownload>(),
                    TimeEstimatedSeconds = EstimatedTimeForNewFile,
                    Name = ChildName(FileRequestType.Nem12, part.AccountNumber, fromDate, toDate, true),
                    DirectoryOnly = false,
                    ZippedContainer = false,
                    ParentFileRequestId = request.FileRequestId,
                    OrgId = request.OrgId
                };

                // The parent's own account number is passed through, though this class's
                // UpdateZipPath does not use it.
                thisRequest.ZipFilePath =
                    UpdateZipPath(request.Account.AccountNumber, thisRequest, usableAccounts);

                request.ChildRequests.Add(thisRequest);
            }
        }

        // There is caching support for this service so check DB cache and set
        // any file requests IDs and set their status to cached if cache supported.

        if (!request.NoCache && CacheSupported)
        {
            // This data stored in file name DB
            var checkValues = request.ChildRequests.Select(n => n.Name ?? string.Empty).ToList();
            // Child names act as cache keys. A stored file with the same name turns the child into
            // a cached reference with no time cost.
            var cachedFiles = await Parent.Dependencies.Database.GetFiles(checkValues);

            foreach (var cacheFile in cachedFiles)
            {
                var foundRequest =
                    request.ChildRequests.FirstOrDefault(n => n.Name == cacheFile.FileName);
                // Update the cached request
                if (foundRequest != null)
                {
                    foundRequest.FromExistingFile = true;
                    foundRequest.FileId = cacheFile.FileId;
                    foundRequest.Status = FileDownloadStatus.Cached;
                    foundRequest.FromExistingFile = true;
                    foundRequest.TimeEstimatedSeconds = 0;
                }
            }
        }

        // With no children the parent status is left as it was; otherwise it is Cached only when
        // every child is cached.
        if (request.ChildRequests.Count != 0)
            request.Status = request.ChildRequests.All(x => x.Status == FileDownloadStatus.Cached)
                ? FileDownloadStatus.Cached
                : FileDownloadStatus.Queued;

        // One EstimatedTimeForExistingFile is added on top of the children's total.
        request.TimeEstimatedSeconds =
            request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
    }

    public override string UpdateZipPath(string parentAccountNumber, FileRequestDownload request, List<Account> allChildAccounts)
    {
        // With more than one usable account, children are grouped in folders named by their start
        // month in MMMyy form; otherwise the path is empty.
        if (allChildAccounts.Count > 1)
            return request.FromDate!.Value.ToString("MMMyy");
        return string.Empty;
    }

    /// <summary>
    /// Repeats the month and account filtering of CreateChildRequests without building requests. It
    /// charges EstimatedTimeForExistingFile for each future child and ignores the cache.
    /// </summary>
    internal override async Task<int> GetEstimatedTime(FileRequestDownload request)
    {
        var startDate = request.FromDate!.Value;
        var endDate = request.ToDate!.Value;

        var months = AccountCsvSiteBasedProvider.GetMonths(startDate, endDate);
        var totalSeconds = 0;
        
        // No date range return nothing
        if (months.Count == 0) return totalSeconds;
        
        var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);
        var usableAccounts = hierarchyAccounts.Where(x => hierarchyAccounts.Count(n => n.Path.Contains(x.AccountNumber)) == 1)
            .ToList();
        
        foreach (var month in months)
        {
            // Here the request dates stay nullable, so the comparisons and window bounds are
            // nullable DateTime values.
            var fromDate = month.Date < request.FromDate ? request.FromDate : month;
            var toDate = month.Date.AddMonths(1).AddDays(-1) > request.ToDate
                ? request.ToDate
                : month.Date.AddMonths(1).AddDays(-1);

            if (fromDate > toDate) continue;

            var requestLines = usableAccounts.Where(x => x.ActualStartDate <= toDate && x.ActualEndDate >= fromDate)
                .ToList();

            totalSeconds += EstimatedTimeForExistingFile * requestLines.Count;
        }


        return totalSeconds;
    }
}
