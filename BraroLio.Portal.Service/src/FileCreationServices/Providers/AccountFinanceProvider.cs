/*
 * Turns a request for invoice, statement and payment documents into one parent download whose
 * child requests point at files that already exist. Validation splits the requested items by
 * transaction type and looks each group up for the caller's org. It rejects the whole request if
 * any group comes back short, then adds one completed child per matching stored file. Sub-task
 * retrieval marks the parent as a zip container, names it, saves it and returns the child ids.
 * Processing then bundles the children's files into a single zip archive, and InitResult builds
 * the empty parent that validation fills in.
 */
using Common;
using Common.Enums;
using Common.Exceptions;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.FileCreationServices.Providers;

public class AccountFinanceProvider : FileRequestProvider
{

    /// <summary>
    /// Seconds allowed per file; the parent's estimate is this times its child count, so 3 children
    /// give 60 seconds.
    /// </summary>
    private const int EstimatedProcessingTime = 20;

    protected override async Task ValidateInternalAsync<T>(FileDownloadRequestCreateExtendedDto<T> request, FileRequestDownload result)
    {
        // Only a transaction download payload is accepted, and the check runs before any database
        // lookup.
        if (request.Request is not TransactionRequestDownloadDto createRequest)
        {
            throw new AlsalioArgumentException("Invalid request type");
        }

        var invoiceNumbers = createRequest.Items
            .Where(n => n.TransactionType == AccountFinanceType.Invoice)
            .Select(n => n.TransactionNumber)
            .ToList();

        var statementNumbers = createRequest.Items
            .Where(n => n.TransactionType == AccountFinanceType.Statement)
            .Select(n => n.TransactionNumber)
            .ToList();

        var paymentNumbers = createRequest.Items
            .Where(n => n.TransactionType == AccountFinanceType.Payment)
            .Select(n => n.TransactionNumber)
            .ToList();

        // Each lookup is scoped to the parent's OrgId, so a number that is not found for that org
        // makes the count check below fail.
        var invoicesData = await Parent.Dependencies.Database.GetInvoicesByInvoiceNumber(invoiceNumbers, result.OrgId);
        var statementsData = await Parent.Dependencies.Database.GetStatementsByInvoiceNumber(statementNumbers, result.OrgId);
        var paymentsData = await Parent.Dependencies.Database.GetPaymentsByInvoiceNumber(paymentNumbers, result.OrgId);

        // Counts are compared per group: if 2 invoice numbers are asked for and 1 is found, the
        // request fails and no children are added.
        if (invoicesData.Count != invoiceNumbers.Count)
        {
            throw new AlsalioArgumentException("Invalid invoice number");
        }

        if (statementNumbers.Count != statementsData.Count)
        {
            throw new AlsalioArgumentException("Invalid statement number");
        }

        if (paymentNumbers.Count != paymentsData.Count)
        {
            throw new AlsalioArgumentException("Invalid payment number");
        }


        // A child is made only for files whose type is among the requested DownloadType flags, so
        // a found transaction with no such files adds nothing.
        var _invoiceChildRequests = CreateInvoiceChildRequest(result, createRequest, invoicesData);
        var _statementChildRequests = CreateStatementChildRequest(result, createRequest, statementsData);
        var _paymentChildRequests = CreatePaymentChildRequest(result, createRequest, paymentsData);

        result.ChildRequests.AddRange(_invoiceChildRequests);
        result.ChildRequests.AddRange(_statementChildRequests);
        result.ChildRequests.AddRange(_paymentChildRequests);

        // Overwrites any earlier estimate with one derived from the final child count.
        result.TimeEstimatedSeconds = result.ChildRequests.Count * EstimatedProcessingTime;

    }

    private List<FileRequestDownload> CreateInvoiceChildRequest(FileRequestDownload fileRequestDownload, TransactionRequestDownloadDto request, List<InvoiceDataDto> invoicesData)
    {
        // Flattens every file of every transaction; HasFlag keeps a file only when all bits of its
        // type are set in DownloadType. Children start as Completed and FromExistingFile, reusing
        // the stored FileId instead of producing new content.
        var files = invoicesData.SelectMany(n => n.Files)
            .Where(n => request.DownloadType.HasFlag(n.Type))
            .Select(n => new FileRequestDownload()
            {
                FileId = n.FileId,
                Name = n.FileName,
                Status = FileDownloadStatus.Completed,
                RequestType = FileRequestType.InvoicePdf,
                AccountId = fileRequestDownload.AccountId,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                ValidateOnly = request.ValidateOnly,
                NoCache = request.NoCache,
                TimeEstimatedSeconds = EstimatedProcessingTime,
                OrgId = fileRequestDownload.OrgId,
                FromExistingFile = true,
                UserId = fileRequestDownload.UserId,
            })
            .ToList();
        return files;
    }

    private List<FileRequestDownload> CreateStatementChildRequest(FileRequestDownload fileRequestDownload,
        TransactionRequestDownloadDto request, List<StatementDataDto> statementData)
    {
        var files = statementData.SelectMany(n => n.Files)
            .Where(n => request.DownloadType.HasFlag(n.Type))
            .Select(n => new FileRequestDownload()
            {
                FileId = n.FileId,
                Name = n.FileName,
                Status = FileDownloadStatus.Completed,
                RequestType = FileRequestType.StatementPdf,
                AccountId = fileRequestDownload.AccountId,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                ValidateOnly = request.ValidateOnly,
                NoCache = request.NoCache,
                TimeEstimatedSeconds = EstimatedProcessingTime,
                OrgId = fileRequestDownload.OrgId,
                FromExistingFile = true,
                UserId = fileRequestDownload.UserId,
            })
            .ToList();
        return files;
    }

    private List<FileRequestDownload> CreatePaymentChildRequest(FileRequestDownload fileRequestDownload,
         TransactionRequestDownloadDto request, List<PaymentDataDto> paymentData)
    {
        var files = paymentData.SelectMany(n => n.Files)
            .Where(n => request.DownloadType.HasFlag(n.Type))
            .Select(n => new FileRequestDownload()
            {
                FileId = n.FileId,
                Name = n.FileName,
                Status = FileDownloadStatus.Completed,
                RequestType = FileRequestType.StatementPdf,
                AccountId = fileRequestDownload.AccountId,
                Started = DateTime.UtcNow,
                LastUpdated = DateTime.UtcNow,
                ValidateOnly = request.ValidateOnly,
                NoCache = request.NoCache,
                TimeEstimatedSeconds = EstimatedProcessingTime,
                OrgId = fileRequestDownload.OrgId,
                FromExistingFile = true,
                UserId = fileRequestDownload.UserId,
            })
            .ToList();
        return files;
    }

    internal override Task<int> GetEstimatedTime(FileRequestDownload request)
    {
        // Returns the estimate stored during validation, or 0 when none was set.
        return Task.FromResult(request.TimeEstimatedSeconds ?? 0);
    }

    internal override async Task<List<int>> GetSubTasksAsync(FileRequestDownload request)
    {
        // Setting ZippedContainer before saving is what lets ProcessRequestAsync build the archive
        // instead of throwing; the name carries the current UTC time to the second.
        request.ZippedContainer = true;
        request.Name = $"AccountFinance_{DateTime.UtcNow:yyyyMMddHHmmss}.zip";
        await Parent.Dependencies.Database.SaveFileRequest(request, false);

        // The sub-tasks are the ids of the children held on this request.
        return request.ChildRequests.Select(n => n.FileRequestId).ToList();
    }

    internal override async Task<ProcessRequestsResult> ProcessRequestAsync(FileRequestDownload request)
    {
        // Completed requests need no work. A request with its own FileId or no children is
        // reported as served from an existing file; otherwise its children's files alone are the
        // output.
        if (request.Status == FileDownloadStatus.Completed)
        {
            if (request.FileId.HasValue || request.ChildRequests.Count <= 0)
            {
                return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFromExistingFile, null);
            }

            return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedChildFilesOnly, null);

        }
        // A request that is not completed must have been marked as a zip container by
        // GetSubTasksAsync, or it is rejected.
        if (!request.ZippedContainer)
        {
            throw new AlsalioArgumentException("Invalid request status");
        }
        request.File = await CombineFiles(request);
        return new ProcessRequestsResult(ProcessRequestResultOutcome.CompletedFileCreated, null);
    }

    private async Task<PortalFile> CombineFiles(FileRequestDownload request)
    {
        // The container falls back to "accountfinance" when the org lookup yields null, and the
        // location falls back to "general" without an account.
        var org = Parent.Dependencies.Database.GetOrg(request.OrgId);

        var file = new PortalFile()
        {
            FileName = request.Name ?? string.Empty,
            ContentType = "application/zip",
            LastStatusUpdateUtc = DateTime.UtcNow,
            Container = org ?? "accountfinance",
            Direction = FileDirection.Download,
            Format = "zip",
            Location = "accountfinance/" + (request.Account?.AccountNumber ?? "general"),
            OrgId = request.OrgId,
            UserId = request.UserId,
            DownloadToken = General.GenerateRandomString(30)
        };

        try
        {
            // Children are reloaded from the database by parent id rather than taken from
            // request.ChildRequests.
            var children = await Parent.Dependencies.Database.GetChildrenRequests(request.FileRequestId);

            // The zip counts as complete only if every child has a file marked complete; a child
            // without a file makes it incomplete, and with no children All returns true.
            var allZipsReady = children
                .All(x => x.File?.DataComplete == true);

            file.DataComplete = allZipsReady;

            // Each child's ZipFilePath is paired with its file so storage knows where to place it
            // in the archive.
            var files = children
                .Select(n => (n.ZipFilePath, n.File))
                .ToList();

            await Parent.Dependencies.Storage.ArchiveFile(file, files);
            return file;
        }
        catch (Exception)
        {
            // Any failure marks both the request and the file as failed before rethrowing, so
            // callers still see the original exception.
            request.ErrorMessage = "Failed to create zip file";
            request.Status = FileDownloadStatus.Failed;
            file.Error = "Failed to create zip file";
            file.Status = "Failed";
            file.LastStatusUpdateUtc = DateTime.UtcNow;
            file.DataComplete = false;
            throw;

        }
    }

    /// <summary>
    /// NoCache is always true here whatever the caller asked for, and ChildRequests starts empty so
    /// validation can append to it.
    /// </summary>
    protected override FileRequestDownload InitResult<T>(FileDownloadRequestCreateExtendedDto<T> request)
    {
        if (request.Request is not TransactionRequestDownloadDto)
        {
            throw new AlsalioArgumentException("Invalid request type");
        }
        return new FileRequestDownload()
        {
            AccountId = request.AccountId,
            RequestType = request.RequestType,
            UserId = request.UserId,
            NoCache = true,
            ValidateOnly = request.Request.ValidateOnly,
            Status = FileDownloadStatus.New,
            Started = DateTime.UtcNow,
            LastUpdated = DateTime.UtcNow,
            OrgId = request.OrgId,
            ChildRequests = []
        };
    }

}
