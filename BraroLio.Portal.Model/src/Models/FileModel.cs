namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// The root class defining the file server and associated parameters
    /// </summary>
    /// <param name="FileName">The name of the file</param>
    /// <param name="FileType">The type/extension of the file</param>
    /// <param name="Uri">The url which the file can be accessed from</param>
    /// <param name="SizeByte">The file size</param>
    public record struct FileModel(string FileName, string FileType, string Uri, long SizeByte);
}
