/*
 * Wraps HttpClient GET and POST calls that exchange JSON. Any non-success status throws
 * HttpRequestException with the path, status code and reason phrase, before the body is read.
 * Responses are read with DefaultJsonOption, while request bodies are built by ToStringContent.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BraroLio.Common.Extensions;

public static class WebExtensions
{
    public static async Task<TR> GetAsync<TR>(this HttpClient httpClient, string path)
    {
        var response = await httpClient.GetAsync(path);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"Error calling {path} - {response.StatusCode} - {response.ReasonPhrase}");
        }

        // A JSON null body yields default(TR) rather than an exception.
        return await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption) ?? default;

    }

    public static async Task<TR> PostAsync<T, TR>(this HttpClient httpClient, string url, T source)
    {
        var response = await httpClient.PostAsync(url, source.ToStringContent());
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"Error calling {url} - {response.StatusCode} - {response.ReasonPhrase}");
        }

        return await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption) ?? default;
    }

    public static async Task PostAsync<T>(this HttpClient httpClient, string url, T source)
    {
        var response = await httpClient.PostAsync(url, source.ToStringContent());
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"Error calling {url} - {response.StatusCode} - {response.ReasonPhrase}");
        }


    }
    
    public static async Task<TR> PostAsync<TR>(this HttpClient httpClient, string url)
    {
        // Posts with no request content.
        var response = await httpClient.PostAsync(url, null);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"Error calling {url} - {response.StatusCode} - {response.ReasonPhrase}");
        }

        return await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption);
    }

    public static StringContent ToStringContent<T>(this T source)
    {
        try
        {

            // Uses its own options with camelCase names only. Requests therefore lack
            // DefaultJsonOption's string enum converter and send enums as numbers.
            return new StringContent(
                JsonSerializer.Serialize(source, new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                }),
                Encoding.UTF8,
                "application/json"
            );

        }
        catch (Exception e)
        {
            // Serialization failures are written to the console and then rethrown unchanged.
            Console.WriteLine(e);
            throw;
        }
    }
}
