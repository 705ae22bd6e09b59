/*
 * Persistence contract for file requests: load, save, delete and status lookup by request id,
 * child requests and the account hierarchy they cover, stored PortalFile records by name, and
 * invoice, statement and payment data looked up by number within an org.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;
using FileRequestStatusModel = BraroLio.Portal.Model.Models.FileRequests.FileRequestStatusModel;

namespace BraroLio.Portal.Service.FileCreationServices;

public interface IRequestDbProvider
{
    Task<FileRequestDownload> GetFileRequest(int requestId);
    Task SaveFileRequest(FileRequestDownload request, bool isSaveChildRequest = false);

    Task DeleteFileRequest(int requestId);
    
    Task<Account> GetAccount(int accountId, int childDepth);
    
    /// <summary>
    /// The nullable result lets a name with no stored file come back as null, unlike the list
    /// returned by GetFiles.
    /// </summary>
    Task<PortalFile?> GetFile(string fileName);
    Task<List<PortalFile>> GetFiles(List<string> fileNames);
    Task<List<Account>> GetChildrenByHierarchy(FileRequestDownload request);
    
    Task<List<FileRequestDownload>> GetChildrenRequests(int requestId);
    
    Task<FileRequestStatusModel> GetFileStatus(int requestId);
    
    Task<List<InvoiceDataDto>> GetInvoicesByInvoiceNumber(List<string> invoiceNumbers, int orgId);
    
    Task<List<StatementDataDto>> GetStatementsByInvoiceNumber(List<string> statementNumbers, int orgId);
    
    Task<List<PaymentDataDto>> GetPaymentsByInvoiceNumber(List<string> paymentNumbers, int orgId);
    
    string GetOrg(int orgId);
}
