using BraroLio.Portal.Model.Models.FileRequests;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Entry point for file download requests; a single request is reached through either indexer,
    /// by numeric id or by its download token.
    /// </summary>
    public interface IFileDownloadRequest
    {
        /// <summary>
        /// The request type is passed apart from the create DTO, so one create method serves every
        /// kind of file request.
        /// </summary>
        Task<FileDownloadRequestDataDto> CreateAsync(FileRequestType requestType, FileDownloadRequestCreateDto request);
        Task<QueryResult<FileDownloadRequestItemDto>> ListAsync(FileDownloadRequestQueryDto queryRequest);
        /// <summary>
        /// Overload with no query object, for callers that want the list without filters.
        /// </summary>
        Task<QueryResult<FileDownloadRequestItemDto>> ListAsync();
        IFileDownloadRequestInstance this[int id] { get; }
        /// <summary>
        /// Looks a request up by the token handed out for download rather than by its id.
        /// </summary>
        IFileDownloadRequestInstance this[string downloadToken] { get; }


        Task<TransactionResponseDownloadDto> DownloadAsync(TransactionRequestDownloadDto request);
        /// <summary>
        /// Get FileRequest by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        Task<FileRequestStatusModel> GetFileDownloadRequestById(int id);

        /// <summary>
        /// Cancel file download by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        Task<FileRequestStatusModel> CancelFileDownloadRequestById(int id);

       /// <summary>
       /// Streams the requested file by token; the caller owns the returned stream and must dispose
       /// it.
       /// </summary>
       Task<Stream> DownloadFileRequest(string token);

    }

    public interface IFileDownloadRequestInstance
    {   
        /// <summary>
        /// Return Status of the current FileRequest.
        /// </summary>
        /// <returns></returns>
        Task<FileRequestStatusModel> GetStatusAsync();

        /// <summary>
        /// Delete file from ftp.
        /// </summary>
        /// <returns></returns>
        Task DeleteAsync();
       
        /// <summary>
        /// Download File.
        /// </summary>
        /// <returns></returns>
        Task<(string name, Stream stream)> DownloadAsync();
    }
}
