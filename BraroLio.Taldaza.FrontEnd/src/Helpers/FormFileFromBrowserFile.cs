using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;

namespace BraroLio.Taldaza.FrontEnd.Helpers;

/// <summary>
/// A class that wraps a browser file and implements the <see cref="IFormFile"/> interface.
/// </summary>
/// <remarks>
/// This class is a proxy for the <see cref="IBrowserFile"/> interface, which allows for the file to be accessed in a
/// streaming manner. This is useful for large files that are being uploaded from the browser.
/// </remarks>
public class FormFileFromBrowserFile : IFormFile
{
    /* This class takes a `IBrowserFile` instance and presents it as an implementation of the `IFormFile` interface.
     This gives us the ability to pass files that are submitted from the user's browser and pass them down into other
     services that expect a generic file to accept. The streams are handed off to the underlying `IBrowserFile`
     (proxy) so that no intermediate memory storage is necessary. */
    private readonly Stream data;

    /// <summary>
    /// The content disposition of the file.
    /// </summary>
    public string ContentDisposition { get; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="FormFileFromBrowserFile"/> class.
    /// </summary>
    /// <param name="file">The browser file to wrap.</param>
    public FormFileFromBrowserFile(IBrowserFile file)
    {
        // The stream is opened once here and capped at 512000 bytes; a larger file makes reads
        // from it throw. Every copy and OpenReadStream call shares this one stream, so it can be
        // read through only once.
        data = file.OpenReadStream(512000);
        Name = file.Name;
        FileName = file.Name;
        Length = file.Size;
        ContentType = file.ContentType;
    }

    /// <inheritdoc />
    public string ContentType { get; }
    /// <inheritdoc />
    public IHeaderDictionary Headers { get; }
    /// <inheritdoc />
    public long Length { get; }
    /// <inheritdoc />
    public string Name { get; }
    /// <inheritdoc />
    public string FileName { get; }

    /// <inheritdoc />
    public void CopyTo(Stream target)
    {
        // Copies from the current position of the shared stream, so a second copy after a first
        // one yields nothing.
        data.CopyTo(target);
    }


    /// <inheritdoc />
    public async Task CopyToAsync(Stream target, CancellationToken cancellationToken = default)
    {
        await data.CopyToAsync(target, cancellationToken);
    }

    /// <inheritdoc />
    public Stream OpenReadStream()
    {
        // Returns the same stream instance each time rather than a fresh one.
        return data;
    }
}
