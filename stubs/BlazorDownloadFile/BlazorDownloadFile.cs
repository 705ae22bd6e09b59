// Stand-in for the BlazorDownloadFile package, which is not served here. It keeps only the
// members the portal client calls: text is encoded and handed to the page's
// downloadFileFromStream function (wwwroot/js/app.js), which saves it as a file.
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace BlazorDownloadFile;

/// <summary>Outcome of a download request.</summary>
public class DownloadFileResult
{
    public bool Succeeded { get; init; }
    public string? ErrorName { get; init; }
    public string? ErrorMessage { get; init; }
}

public interface IBlazorDownloadFileService
{
    /// <summary>Downloads <paramref name="plainText"/> as a file named <paramref name="fileName"/>.</summary>
    /// <param name="encodingWithBom">When true the encoding's preamble (BOM) goes first.</param>
    ValueTask<DownloadFileResult> DownloadFileFromText(string fileName, string plainText, Encoding encoding,
        string contentType = "text/plain", bool encodingWithBom = true);
}

public class BlazorDownloadFileService(IJSRuntime jsRuntime) : IBlazorDownloadFileService
{
    public async ValueTask<DownloadFileResult> DownloadFileFromText(string fileName, string plainText, Encoding encoding,
        string contentType = "text/plain", bool encodingWithBom = true)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fileName);
        var body = encoding.GetBytes(plainText ?? string.Empty);
        var bytes = encodingWithBom ? [.. encoding.GetPreamble(), .. body] : body;
        try
        {
            using var stream = new MemoryStream(bytes);
            using var streamRef = new DotNetStreamReference(stream);
            await jsRuntime.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef, contentType);
            return new DownloadFileResult { Succeeded = true };
        }
        catch (JSException ex)
        {
            return new DownloadFileResult { Succeeded = false, ErrorName = ex.GetType().Name, ErrorMessage = ex.Message };
        }
    }
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazorDownloadFile(this IServiceCollection services,
        ServiceLifetime lifetime = ServiceLifetime.Scoped)
    {
        services.Add(new ServiceDescriptor(typeof(IBlazorDownloadFileService), typeof(BlazorDownloadFileService), lifetime));
        return services;
    }
}
