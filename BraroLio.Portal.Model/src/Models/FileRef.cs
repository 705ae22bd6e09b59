namespace BraroLio.Portal.Model.Models
{
    /// <summary>
    /// Byte array of file to be uploaded 
    /// </summary>
    /// <param name="FileName">The name of the file</param>
    /// <param name="Bytes">The file content</param>
    public record struct FileRef(string FileName, byte[] Bytes);
}
