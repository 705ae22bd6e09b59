namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// One stored file, which can be downloaded directly or through a file request.
    /// </summary>
    public interface IPortalFileInstance : IEntityInstance<PortalFileDataDto, PortalFileUpdateDto>
    {
        /// <summary>
        /// Download File method
        /// </summary>
        /// <returns></returns>
        Task<(string name, Stream stream)> DownLoadAsync();

        /// <summary>
        /// Download File using FileRequest.
        /// </summary>
        /// <param name="downloadToken"></param>
        /// <returns></returns>
        Task<Stream> DownloadFileRequest(string downloadToken);

        /// <summary>
        /// Download file request Files.
        /// </summary>
        /// <returns></returns>
        Task<Stream> DownloadFileRequest();
    }
}
