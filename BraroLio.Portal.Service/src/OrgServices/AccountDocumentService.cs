/*
 * Stores and reads documents for one account in one organization. Creation uploads each file to
 * blob storage, records it, then saves a document linked to those file records. Listing narrows by
 * optional search, type and date filters, then sorts and pages. Downloading zips the stored files
 * of the chosen documents. The org id and account number given to the constructor limit every
 * query to that account.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.AzureServices;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Common.Helpers;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models;
using BraroLio.Portal.Service.Helpers;
using BraroLio.Portal.IdentityService;
using FileLink = BraroLio.Portal.Model.Entities.FileLink;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// The constructor captures the context, org id and account number, and every method below reads
/// them, so one instance serves one account.
/// </summary>
public class AccountDocumentService(
    InternalContext context,
    int orgId,
    string accountNumber) : IAccountDocument
{
    public async Task<AccountDocumentDataDto> CreateAsync(AccountDocumentCreateDto item, FormFile[] files)
    {
        ArgumentNullException.ThrowIfNull(item);

        // Only the first validation failure's message is passed on, even when several rules fail.
        if (!ModelValidatorHelper.Validate(item, out var validationResults))
        {
            throw new AlsalioApiException(validationResults[0].ErrorMessage!);
        }

        string orgCode = context.EntityOrg.OrgCode;

        var user = context.GetService<IIdentityResolver>().Resolve();
        var storage = context.Storage;
        // The container name comes from the org code, so org code "abc" stores blobs in
        // "abc-portal".
        var alsalioDocumentsFolder = orgCode + "-portal";

        // SingleOrDefaultAsync gives the default id when no account matches this org and number,
        // and throws if more than one does.
        var accountId = await context.CoreRepo.Accounts.Items
            .Where(a => a.OrgId == orgId && a.AccountNumber == accountNumber)
            .Select(a => a.AccountId)
            .SingleOrDefaultAsync();

        // The user row must match the resolved identity on both user name and unique id within the
        // org.
        var orgUserId = await context.CoreRepo.Users.Items
            .Where(u => u.OrgId == orgId && u.OrgUserName == user.UserName && u.OrgUserId == user.UniqueUserId)
            .Select(u => u.UserId)
            .SingleOrDefaultAsync();

        var uploadedFiles = new List<PortalFile>();

        // Each file gets its own generated blob name, so two uploads with the same file name never
        // overwrite each other.
        foreach (var file in files)
        {
            var uniqueFileName = GetUniqueBlobName(file.FileName);

            var blobPath = await storage.UploadBytesAsync(alsalioDocumentsFolder, uniqueFileName, file.Bytes);

            // Add returns the tracked entity, and its FileId is filled only by the save that
            // follows the loop.
            var uploadedFile = context.CoreRepo.PortalFiles.Add(new PortalFile()
            {
                Container = alsalioDocumentsFolder,
                ContentType = file.ContentType,
                Direction = FileDirection.Download,
                FileName = file.FileName,
                Format = file.ContentType,
                Location = blobPath,
                Status = FileStatus.Completed.ToString(),
                DataComplete = true,
                DownloadToken = string.Empty,
                Error = null,
                FileRequestType = string.Empty,
                FileLinks = new List<FileLink>(),
                OrgId = orgId,
                UserId = orgUserId,
                LastStatusUpdateUtc = DateTime.UtcNow
            });
            uploadedFiles.Add(uploadedFile);
        }

        // This first save assigns the FileId values that the links below copy; without it the
        // links would hold unset file ids.
        await context.CoreRepo.SaveChangesAsync();

        var accountDocument = new AccountDocument
        {
            OrgId = orgId,
            AccountId = accountId,
            Description = item.Description,
            DocumentType = item.DocumentType,
            PaymentAmount = item.PaymentAmount
        };

        if (uploadedFiles.Count > 0)
        {
            foreach (var uploadedFile in uploadedFiles)
            {
                accountDocument.Files.Add(new FileLink()
                {
                    AccountId = accountId,
                    DocumentId = accountDocument.Id,
                    FileId = uploadedFile.FileId,
                    FileType = FileLinkType.AccountDocument
                });
            }
        }

        context.CoreRepo.AccountDocuments.Add(accountDocument);
        // The second save writes the document together with its file links, and the returned DTO
        // copies the entity's fields after this save.
        await context.CoreRepo.SaveChangesAsync();

        return new AccountDocumentDataDto
        {
            Id = accountDocument.Id,
            AccountId = accountDocument.AccountId,
            DocumentType = accountDocument.DocumentType,
            Description = accountDocument.Description,
            PaymentAmount = accountDocument.PaymentAmount,
            CreatedBy = accountDocument.CreatedBy,
            CreatedName = accountDocument.CreatedName,
            CreatedUtc = accountDocument.CreatedUtc
        };
    }

    public async Task<Stream> DownloadDocumentFilesAsync(int[] idArr)
    {
        var storage = context.Storage;

        // Only documents of this org and account count, so ids from other accounts are skipped
        // without error, and files with no stored location are dropped.
        var filesToDownload = await context.CoreRepo.AccountDocuments.Items
            .Where(x => x.OrgId == orgId
                        && x.Account.AccountNumber == accountNumber
                        && idArr.Contains(x.Id))
            .SelectMany(d => d.Files.Select(f => new { f.File.FileName, f.File.Location }))
            .Where(f => f.Location != null)
            .ToArrayAsync();

        if (filesToDownload.Length == 0)
        {
            // When nothing matches, the caller gets an empty stream instead of an empty zip.
            return Stream.Null;
        }

        // All downloads start at once, and WhenAll returns their results in the same order as
        // filesToDownload.
        var fileTasks = filesToDownload.Select(file => storage.DownloadFileAsync(file.Location!));
        var fileRefs = await Task.WhenAll(fileTasks);
        // The whole archive is built in memory and then wrapped in a stream for the caller.
        var zipBytes = await storage.ZipFilesAsync(fileRefs);
        return new MemoryStream(zipBytes);
    }

    public async Task<QueryResult<AccountDocumentDataDto>> ListAsync(AccountDocumentQueryDto queryRequest)
    {
        // The base predicate keeps the account and org limits; each optional filter below is
        // joined to it with And.
        var predicate = PredicateBuilder.Create<AccountDocument>(d => d.Account.AccountNumber == accountNumber && d.OrgId == orgId);

        if (!string.IsNullOrWhiteSpace(queryRequest?.Search))
        {
            predicate = predicate.And(d => d.Description.Contains(queryRequest.Search));
        }

        if (queryRequest?.DocumentType != null)
        {
            predicate = predicate.And(d => d.DocumentType == queryRequest.DocumentType);
        }

        if (queryRequest?.From != null)
        {
            if (queryRequest.To != null)
            {
                // Only the calendar dates are compared, so From 5 March 14:00 and To 5 March 09:00
                // pass because both dates are equal.
                if (queryRequest.From?.Date > queryRequest.To?.Date)
                {
                    throw new AlsalioApiException("Invalid date range");
                }

                // Both bounds compare whole days and include their end days, so From 1 March and
                // To 3 March match documents created on any of those three days.
                predicate = predicate.And(d =>
                    d.CreatedUtc.Date >= queryRequest.From.Value.Date &&
                    d.CreatedUtc.Date <= queryRequest.To.Value.Date);
            }
            else
            {
                predicate = predicate.And(d => d.CreatedUtc.Date >= queryRequest.From.Value.Date);
            }
        }
        else
        {
            if (queryRequest?.To != null)
            {
                predicate = predicate.And(d => d.CreatedUtc.Date <= queryRequest.To.Value.Date);
            }
        }

        var baseQuery = context.CoreRepo.AccountDocuments.Items
            .Include(x => x.Files)
            .ThenInclude(f => f.File)
            .AsQueryable()
            .Where(predicate);

        // Matching is case-insensitive through ToLower; "id" and any unknown key reach the last
        // arm, which sorts by Id descending whatever IsDescending says.
        var sortKey = queryRequest?.OrderBy.FallbackTo("id");
        bool desc = queryRequest?.IsDescending ?? false;

        if (!string.IsNullOrWhiteSpace(sortKey))
        {
            baseQuery = sortKey.ToLower() switch
            {
                "documenttype" => baseQuery.Sort(x => (object)x.DocumentType, desc),
                "paymentamount" => baseQuery.Sort(x => (object)(x.PaymentAmount ?? 0), desc),
                "createdutc" => baseQuery.Sort(x => (object)x.CreatedUtc, desc),
                "createdby" => baseQuery.Sort(x => x.CreatedBy, desc),
                "createdname" => baseQuery.Sort(x => x.CreatedName, desc),
                _ => baseQuery.Sort(x => (object)x.Id, true),
            };
        }

        // Items holds one page, while TotalCount counts the whole filtered query before paging.
        var result = new QueryResult<AccountDocumentDataDto>
        {
            Items = await baseQuery
                .Select(x => new AccountDocumentDataDto
                {
                    Id = x.Id,
                    AccountId = x.AccountId,
                    CreatedBy = x.CreatedBy,
                    CreatedName = x.CreatedName,
                    CreatedUtc = x.CreatedUtc,
                    Description = x.Description,
                    DocumentType = x.DocumentType,
                    PaymentAmount = x.PaymentAmount,
                    Files = x.Files.Select(f => new FileModel(
                        f.File.FileName,
                        f.File.Format ?? "n/a",
                        f.File.Location ?? "n/a",
                        0)).ToArray()
                })
                .Paging(queryRequest?.PageNum ?? 0, queryRequest?.PageSize ?? 10)
                .ToListAsync(),

            TotalCount = await baseQuery.CountAsync(),

            PageNum = queryRequest?.PageNum ?? 0,
            PageSize = queryRequest?.PageSize ?? 10
        };

        return result;
    }

    /// <summary>
    /// Backslashes become slashes so that Path.GetFileName strips any folder part, for example
    /// "C:\docs\a.pdf" becomes "documents/&lt;32 hex digits&gt;/a.pdf"; a name that is empty or
    /// only dots gives just the folder path.
    /// </summary>
    private static string GetUniqueBlobName(string fileName)
    {
        var name = Path.GetFileName((fileName ?? string.Empty).Replace('\\', '/'));
        var folder = $"documents/{Guid.NewGuid():N}";
        return name.Trim('.').Length == 0 ? folder : $"{folder}/{name}";
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(AccountDocumentQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(AccountDocumentQueryDto query, string? format) => throw new NotImplementedException();
    public IAccountDocumentInstance this[string name] => throw new NotImplementedException();
    public IAccountDocumentInstance this[int id] => throw new NotImplementedException();
    /// <summary>
    /// Forwards an empty file array, so the document is saved with no file links.
    /// </summary>
    public Task<AccountDocumentDataDto> CreateAsync(AccountDocumentCreateDto item) => CreateAsync(item, []);
    /// <summary>
    /// An empty query applies no filters, sorts by Id descending and returns page 0 with 10 items.
    /// </summary>
    public Task<QueryResult<AccountDocumentDataDto>> ListAsync() => ListAsync(new AccountDocumentQueryDto());
    public MetaData Info() => new() { EntityName = nameof(AccountDocument) };
}
