using System.Text;

using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.FileCreationServices.Providers
{
    /// <summary>
    /// Provider for NEM13 accumulated meter data
    /// </summary>
    internal class Nem13Provider : BaseNem1213Provider
    {
        /// <summary>
        /// Returns an empty payload marked not complete when there is no account. FromDate and
        /// ToDate are assumed to be set.
        /// </summary>
        internal override async Task<(string, bool)> CreateCsvPayload(FileRequestDownload request)
        {
            var content = string.Empty;
            var complete = true;
            if (!request.AccountId.HasValue)
            {
                return (content, false);
            }
            var mtrData = await Parent.Dependencies.MeterData.GetMeterData(request.AccountId.Value, request.FromDate!.Value, request.ToDate!.Value);
            // Fixed UTC+10 clock that fills the update and load time columns of every 250 row.
            var dateTime = DateTime.UtcNow.AddHours(10);
            var (basicReads, basicComplete) = ProcessBasicReads(request, mtrData, dateTime);
            content += basicReads;
            complete &= basicComplete;
            return (content, complete);
        }

        private (string, bool) ProcessBasicReads(FileRequestDownload request, IEnumerable<MeterRead> mtrData, DateTime timeStamp)
        {
            var content = string.Empty;
            var complete = true;
            // Keeps interval reads whose date falls from FromDate through ToDate inclusive, using
            // the day after ToDate as the exclusive bound. A read without a date counts as
            // DateTime's default day, so it drops out of any normal range.
            var meterReads = mtrData.Where(x => x.ReadTypeEnum == MeterRead_ReadType.Interval && x.IndexReadingDateTime.GetValueOrDefault().Date >= request.FromDate && x.IndexReadingDateTime.GetValueOrDefault().Date < request.ToDate!.Value.AddDays(1)).OrderBy(x => x.IndexReadingDateTime).ToList();
            // With no reads the payload is empty and still marked complete, with no 100 header or
            // 900 footer.
            if (meterReads.Count == 0)
            {
                return (content, complete);
            }
            var sb = new StringBuilder();
            sb.AppendLine($"100,NEM13,{DateTime.UtcNow.AddHours(10):yyyyMMddHHmm},{request.Org.OrgCode},{request.Account?.AccountNumber}");
            // Distinct days in ascending order, so rows are grouped by day.
            var dataDates = meterReads.Select(x => x.IndexReadingDateTime.GetValueOrDefault().Date).Distinct().Order().ToList();
            foreach (var day in dataDates)
            {
                var metersForDay = meterReads.Where(x => x.IndexReadingDateTime.GetValueOrDefault().Date == day).ToList();
                var sep = "";
                var channels = new List<string>();
                channels.AddRange(metersForDay.Select(x => x.Channel.ToUpper()).Order());
                // The separator is empty, so the sorted upper-cased channels are joined directly.
                // For example "E1" and "B1" give "B1E1". Every row of that day carries the same
                // configuration.
                var configString = string.Join(sep, channels.ToArray());
                // Distinct on the anonymous type compares every property by value. Reads that
                // match in every output field become a single row.
                var dayRecords = metersForDay.Select(x => new
                {
                    RecordIndicator = 250,
                    NMI = x.SiteCode.ToUpper(),
                    NMIConfiguration = configString,
                    RegisterId = x.RegisterId,
                    NMISuffix = x.Channel,
                    MDMDataStreamIdentifier = x.Channel,
                    SerialNumber = x.SerialNumber,
                    DirectionIndicator = x.TotalReadValue < 0 ? "I" : "E",
                    PrevIndexValue = x.PrevIndexValue,
                    PrevRegisterRead = MakeRead(x.PrevIndexValue, x.IndexScale, x.IndexPrecision),
                    PrevIndexReadingDateTime = x.PrevIndexReadingDateTime,
                    PreviousQualityMethod = "A",
                    PreviousReasonCode = 0,
                    PreviousReasonDescription = "",
                    CurrentRegister = MakeRead(x.ReadValue, x.IndexScale, x.IndexPrecision),
                    IndexReadingDateTime = x.IndexReadingDateTime,
                    CurrentQualityMethod = MakeQuality(x.ReadQuality, x.ReadMethod),
                    ReadReason = x.ReadReason,
                    CurrentReasonDescription = "",
                    Quantity = Math.Abs(x.TotalReadValue ?? 0),
                    Uom = x.Uom,
                    UpdateDateTime = timeStamp,
                    MsatsLoadTime = timeStamp
                }).Distinct().ToList();
                foreach (var dataRecord in dayRecords)
                {
                    // Searches all fetched reads, not just the filtered range, for the read that
                    // supplied the previous value. It must be on the previous read's day and have
                    // the same serial, register, channel and an index equal to the previous index.
                    var previousRead = mtrData.Where(x => x.IndexReadingDateTime.GetValueOrDefault().Date == dataRecord.PrevIndexReadingDateTime.GetValueOrDefault().Date && x.SerialNumber == dataRecord.SerialNumber && x.RegisterId == dataRecord.RegisterId && x.Channel == dataRecord.NMISuffix && x.ReadTypeEnum == MeterRead_ReadType.Interval && x.Index.GetValueOrDefault() == dataRecord.PrevIndexValue).FirstOrDefault();
                    string meterPreviousDataQualityMethod = dataRecord.PreviousQualityMethod;
                    int meterPreviousReadingReasonCode = dataRecord.PreviousReasonCode;
                    // When no earlier read is found, the defaults "A" and 0 from the record are
                    // written.
                    if (previousRead != null)
                    {
                        meterPreviousDataQualityMethod = MakeQuality(previousRead.ReadQuality, previousRead.ReadMethod);
                        meterPreviousReadingReasonCode = previousRead.ReadReason;
                    }
                    // Any current read whose quality method is not "A" marks the whole file
                    // partial.
                    if (dataRecord.CurrentQualityMethod != "A")
                    {
                        complete = false;
                    }
                    // Fixed column order; the empty field before the update time keeps the later
                    // columns in place.
                    var row = $"{dataRecord.RecordIndicator}," + // record indicator
                        $"{dataRecord.NMI}," +
                        $"{dataRecord.NMIConfiguration}," +
                        $"{dataRecord.RegisterId}," + // Register
                        $"{dataRecord.NMISuffix}," + // channel
                        $"{dataRecord.MDMDataStreamIdentifier}," + // data stream identifier
                        $"{dataRecord.SerialNumber}," +
                        $"{dataRecord.DirectionIndicator}," + // Register ID Direction Indicator
                        $"{dataRecord.PrevRegisterRead}," + // previous register read rounded
                        $"{dataRecord.PrevIndexReadingDateTime:yyyyMMddHHmmss}," + // register ID prev read date
                        $"{meterPreviousDataQualityMethod}," + // method for previous meter read
                        $"{meterPreviousReadingReasonCode}," + // reason for previous meter read
                        $"{dataRecord.PreviousReasonDescription}," +
                        $"{dataRecord.CurrentRegister}," + // rounded current meter read
                        $"{dataRecord.IndexReadingDateTime:yyyyMMddHHmmss}," + // time of current read
                        $"{dataRecord.CurrentQualityMethod}," + // method for current read
                        $"{dataRecord.ReadReason}," + //reason for current read
                        $"{dataRecord.CurrentReasonDescription}," +
                        $"{dataRecord.Quantity}," +
                        $"{dataRecord.Uom}," +
                        $"," +
                        $"{dataRecord.UpdateDateTime:yyyyMMddHHmmss}," + // time updated
                        $"{dataRecord.MsatsLoadTime:yyyyMMddHHmmss}" // MSATS load time
                        ;
                    sb.AppendLine(row);
                }
            }
            // The 900 footer closes the file only when at least one 250 row was written.
            sb.AppendLine("900");
            content = sb.ToString();
            return (content, complete);
        }

        protected override string ChildName(FileRequestType requestType, string accountNumber, DateTime fromDate, DateTime toDate, bool complete)
        {
            // Both dates are eight digits as ddMMyyyy, and the suffix is Complete or Partial.
            // Names must match stored file names exactly for cache hits.
            return $"{requestType}_{accountNumber}_{fromDate:ddMMyyyy}_{toDate:ddMMyyyy}_{(complete ? "Complete" : "Partial")}.csv";
        }

        /// <summary>
        /// We first get a list of all children of this file request.  Then we 
        /// create child requests for each of the hierachy accounts that exist in the downloadable date range.
        /// Then we check the cache for any existing files
        /// Finally we update the request status depending on if there are children 
        /// </summary>
        /// <param name="request"></param>
        internal override async Task CreateChildRequests(FileRequestDownload request)
        {
            request.ZippedContainer = true;
            var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);
            // determine which accounts to export - ensure they are not double reported - can only be one connection point and must be in chosen date range
            var accts = hierarchyAccounts.Where(x => x.ActualStartDate <= request.ToDate && x.ActualEndDate >= request.FromDate && hierarchyAccounts.Count(n => n.Path.Contains(x.AccountNumber)) == 1).ToList();
            foreach (var child in accts)
            {
                // make the child request, no user required.
                var childRequest = new FileRequestDownload
                {
                    AccountId = child.AccountId,
                    Account = child,
                    FromDate = request.FromDate,
                    ToDate = request.ToDate,
                    RequestType = FileRequestType.NEM13,
                    UserId = request.UserId,
                    NoCache = request.NoCache,
                    ValidateOnly = false,
                    Status = FileDownloadStatus.New,
                    Started = DateTime.UtcNow,
                    LastUpdated = DateTime.UtcNow,
                    ChildRequests = [],
                    TimeEstimatedSeconds = EstimatedTimeForNewFile,
                    Name = ChildName(FileRequestType.NEM13, child.AccountNumber, request.FromDate!.Value, request.ToDate!.Value, true),
                    DirectoryOnly = false,
                    ZippedContainer = false,
                    ParentFileRequestId = request.FileRequestId,
                    OrgId = request.OrgId
                };
                // Always empty here, so every child file sits at the root of the zip.
                childRequest.ZipFilePath = UpdateZipPath(request.Account!.AccountNumber, childRequest, accts);
                request.ChildRequests.Add(childRequest);
            }
            // if we're not ignoring the cache then check for files in the cache to match and mark those child requests as done
            if (!request.NoCache && CacheSupported)
            {
                // Blank names are dropped and duplicates removed so the cache is queried once for
                // all children.
                var expectedNames = request.ChildRequests.Select(n => n.Name ?? string.Empty).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToList();
                var dbFile = await Parent.Dependencies.Database.GetFiles(expectedNames);
                foreach (var cacheFile in dbFile)
                {
                    // Only the first child with a given name is marked ready from the cache.
                    var matchingRequest = request.ChildRequests.FirstOrDefault(n => n.Name == cacheFile.FileName);
                    if (matchingRequest is not null)
                    {
                        matchingRequest.FromExistingFile = true;
                        matchingRequest.FileId = cacheFile.FileId;
                        matchingRequest.Status = FileDownloadStatus.Ready;
                        matchingRequest.FromExistingFile = true;
                        matchingRequest.TimeEstimatedSeconds = 0;
                    }
                }
            }
            // if we have any child requests
            if (request.ChildRequests.Count > 0)
            {
                // if all or them are done then mark the parent as done
                if (request.ChildRequests.All(x => x.Status == FileDownloadStatus.Ready))
                {
                    // Status changes only when there are children; with none, the parent keeps its
                    // prior status.
                    request.Status = FileDownloadStatus.Ready;
                }
                else // ... otherwise, mark it as new
                {
                    request.Status = FileDownloadStatus.New;
                }
            }
            // set time to add the actual parent request time
            request.TimeEstimatedSeconds = request.ChildRequests.Sum(x => x.TimeEstimatedSeconds) + EstimatedTimeForExistingFile;
        }

        /// <summary>
        /// NEM13 child files are not placed in sub folders of the zip
        /// </summary>
        /// <param name="parentAccountNumber"></param>
        /// <param name="request"></param>
        /// <param name="allChildAccounts"></param>
        /// <returns></returns>
        public override string UpdateZipPath(string parentAccountNumber, FileRequestDownload request, List<Account> allChildAccounts)
        {
            return string.Empty;
        }

        /// <summary>
        /// Estimates the time from the number of accounts to export
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        internal override async Task<int> GetEstimatedTime(FileRequestDownload request)
        {
            // Uses the same account filter as CreateChildRequests so the estimate matches the
            // children created.
            var hierarchyAccounts = await Parent.Dependencies.Database.GetChildrenByHierarchy(request);
            // determine which accounts to export
            hierarchyAccounts = hierarchyAccounts.Where(x => x.ActualStartDate <= request.ToDate && x.ActualEndDate >= request.FromDate && hierarchyAccounts.Count(n=> n.Path.Contains(x.AccountNumber))==1).ToList();
            // Ignores cached files. For example, 4 accounts give 4 × EstimatedTimeForNewFile.
            return hierarchyAccounts.Count<Account>() * EstimatedTimeForNewFile;
        }
    }
}
