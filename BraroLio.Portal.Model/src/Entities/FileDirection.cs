namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// Direction of file processing
/// </summary>
public enum FileDirection
{
    /// <summary>
    /// Download is 0 and is the default value.
    /// </summary>
    Download,
    Upload
}
