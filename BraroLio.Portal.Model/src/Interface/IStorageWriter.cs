namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// interface different storage options that can be used by the File Provider
/// </summary>
public interface IStorageWriter: IDisposable
{
    /// <summary>
    /// Writes go through this stream; the writer is IDisposable, so dispose it when done.
    /// </summary>
    Stream GetStream();

    StorageInfo StorageInfo { get; }
}
