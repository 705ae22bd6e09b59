namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Upload processing, which the meter data contract also takes on.
    /// </summary>
    public interface IFileUpload
    {
        /// <summary>
        /// Process the uploaded file.
        /// </summary>
        /// <param name="portalFileData">File Upload Dto</param>
        /// <returns>Returns a DTO</returns>
        Task<PortalFileDataDto> ProcessUploadAsync(PortalFileDataDto portalFileData);

        /// <summary>
        /// Process the Upload SQL file
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        Task<PortalFileDataDto> ProcessUploadAsync(string data);

        /// <summary>
        /// Adds the file name to the raw data, so processing is not limited to the bare content.
        /// </summary>
        Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename);

        /// <summary>
        /// Adds an explicit format on top of the file name, for callers that name the layout of the
        /// data.
        /// </summary>
        Task<PortalFileDataDto> ProcessUploadAsync(string data, string filename, string format);
    }

}
