/*
 * Account service contract that joins generic entity operations, hierarchy queries and file upload
 * with account-specific file download requests.
 */
using System.IO;
using System.Threading.Tasks;
using BraroLio.Portal.Model.Interface.Data;
using BraroLio.Portal.Model.Models.FileRequests;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// <see cref="IAccount"/>is an interface that defines the CRUD and query operations on a database model of type <see cref="Account"/>.
    /// </summary>
    public interface IAccount : IEntity<IAccountInstance, AccountDataDto, AccountUpdateDto, AccountQueryDto, AccountItemDto>,
        IEntityHierarchy<AccountNodeDto, AccountQueryByHierarchyDto>, IFileUpload
    {
        /// <summary>
        /// Adds a lookup keyed by a single string alongside the two HierarchyAsync overloads
        /// inherited from IEntityHierarchy.
        /// </summary>
        Task<TreeQueryResult<AccountNodeDto>> HierarchyAllAsync(string accountIdOrNumber);
        Task<FileDownloadRequestDataDto> CreateFileRequestAsync(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest);
        /// <summary>
        /// List, get and cancel take the same wrapped create payload as CreateFileRequestAsync, so
        /// one request object type serves every call.
        /// </summary>
        Task<QueryResult<FileDownloadRequestItemDto>> GetFileRequestList(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest);
        Task<FileRequestStatusModel> GetFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest);
        Task CancelFileRequestById(FileDownloadRequestCreateExtendedDto<FileDownloadRequestCreateDto> payloadRequest);
        /// <summary>
        /// Takes a DetailUsageDownloadModel payload instead, yet returns the same request data type
        /// as CreateFileRequestAsync.
        /// </summary>
        Task<FileDownloadRequestDataDto> GetDetailUsageCsv(FileDownloadRequestCreateExtendedDto<DetailUsageDownloadModel> payloadRequest);
        /// <summary>
        /// Looks up a download by a token string, not by a request payload, and returns its content
        /// as a Stream.
        /// </summary>
        Task<Stream> DownloadFileRequest(string downloadToken);
    }
}
