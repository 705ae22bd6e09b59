/*
 * Stands in for the portal's HTTP client service in tests. Every call, whatever its verb, body or
 * file content, only adds its URL to Urls and completes at once with Reply cast to the requested
 * type. A test sets Reply before the call and reads Urls afterwards.
 */
using System.Net.Http;
using Common.Interfaces;

namespace BraroLio.Tests.ClientService;

/// <summary>
/// Test fake of the browser's HTTP client: records each URL it is asked for and answers with Reply.
/// </summary>
internal class RecordingHttpClient : IHttpClientService
{
    public List<string> Urls { get; } = [];
    public object? Reply { get; set; }

    private Task<TR> Record<TR>(string url)
    {
        Urls.Add(url);
        // The cast throws if Reply is not a TR. The untyped verbs ask for object, so any Reply
        // passes them, null included.
        return Task.FromResult((TR)Reply!);
    }

    public Task DeleteAsync(string url) => Record<object>(url);
    public Task<TR> DeleteAsync<TR>(string url) => Record<TR>(url);
    public Task<TR> DeleteAsync<T, TR>(string url, T source) => Record<TR>(url);
    public Task<TR> GetAsync<TR>(string url) => Record<TR>(url);
    public Task<Stream> GetStreamAsync(string url) => Record<Stream>(url);
    public Task<TR> GetAsAnonymousAsync<TR>(string url) => Record<TR>(url);
    public Task<R> PostFileAsync<R>(string url, MultipartFormDataContent content) => Record<R>(url);
    public Task<TR> PostAsync<T, TR>(string url, T source) => Record<TR>(url);
    public Task PostAsync<T>(string url, T source) => Record<object>(url);
    public Task PostAsync(string url) => Record<object>(url);
    public Task<TR> PostAsync<TR>(string url) => Record<TR>(url);
    public Task<TR> PutAsync<T, TR>(string url, T source) => Record<TR>(url);
    public Task PutAsync<T>(string url, T source) => Record<object>(url);
    public Task DeleteAsync<T>(string url, T source) => Record<object>(url);
}
