/*
 * Wraps two named HttpClient instances, one for the portal's server API and one for anonymous
 * calls, behind typed GET, POST, PUT and DELETE helpers. Request bodies are serialized with the
 * ToStringContent extension, and responses are read as JSON with JsonExtensions.DefaultJsonOption.
 * Methods that return a value give default when the status is not a success, while methods
 * returning only Task send the request and do not inspect the response.
 */
using System.Net.Http.Json;
using Common.Interfaces;
using BraroLio.Common.Extensions;

namespace BraroLio.Common.Services
{
    public class HttpClientService : IHttpClientService
    {
        private readonly HttpClient _httpClient;
        private readonly HttpClient _anonymousHttpClient;

        /// <summary>
        /// Both clients are created once per service instance, and their settings come from
        /// whatever is registered under each name.
        /// </summary>
        public HttpClientService(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient("Alsalio.Portal.Client.ServerAPI");
            _anonymousHttpClient = httpClientFactory.CreateClient("Anonymous");
        }

        public async Task<TR> PostAsync<T, TR>(string url, T source)
        {
            // On a failing status the caller receives default, which is null for reference types
            // and zero for value types, so a failure cannot be told apart from a response body of
            // JSON null.
            var response = await _httpClient.PostAsync(url, source.ToStringContent());
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        /// <summary>
        /// Sends the multipart content as given, with no JSON serialization of the request.
        /// </summary>
        public async Task<R> PostFileAsync<R>(string url, MultipartFormDataContent content)
        {
            var response = await _httpClient.PostAsync(url, content);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<R>(JsonExtensions.DefaultJsonOption)
                : default;
        }
        
        /// <summary>
        /// The response is discarded, so a failing status raises nothing here; transport errors
        /// from HttpClient still propagate.
        /// </summary>
        public async Task PostAsync<T>(string url, T source)
        {
            await _httpClient.PostAsync(url, source.ToStringContent());
        }

        public async Task<TR> PostAsync<TR>(string url)
        {
            // Sends the POST with no body.
            var response = await _httpClient.PostAsync(url, null);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        public async Task PostAsync(string url)
        {
            await _httpClient.PostAsync(url, null);
        }

        public async Task<TR> PutAsync<T, TR>(string url, T source)
        {
            var response = await _httpClient.PutAsync(url, source.ToStringContent());

            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        public async Task PutAsync<T>(string url, T source)
        {
            await _httpClient.PutAsync(url, source.ToStringContent());
        }

        public async Task<TR> GetAsync<TR>(string url)
        {
            var response = await _httpClient.GetAsync(url);

            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        /// <summary>
        /// The stream is returned only on a success status; otherwise default is returned.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string url)
        {
            HttpResponseMessage response = await _httpClient.GetAsync(url);
            if (!response.IsSuccessStatusCode)
                return default;
            if (response.Headers.TryGetValues("Content-Disposition", out var contentDispositionValues))
            {
                var contentDispositionHeaderValues = contentDispositionValues
                    .First()
                    .Split(';');

                var fileName = contentDispositionHeaderValues
                    .Last()
                    .Split('=');
            }

            return await response.Content.ReadAsStreamAsync();
        }

        public async Task<TR> GetAsAnonymousAsync<TR>(string url)
        {
            // Uses the client registered as Anonymous, so the server API client's configuration is
            // not applied.
            var response = await _anonymousHttpClient.GetAsync(url);

            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        public async Task<TR> DeleteAsync<TR>(string url)
        {
            var response = await _httpClient.DeleteAsync(url);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }

        public async Task DeleteAsync<T>(string url, T source)
        {
            // Built by hand because HttpClient.DeleteAsync has no overload that takes a body; the
            // URI is the base address text joined directly with url, so url must neither repeat
            // nor omit the separating slash, and with no base address it must be absolute.
            var request = new HttpRequestMessage()
            {
                Content = source.ToStringContent(),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_httpClient.BaseAddress?.ToString() + url)
            };
            await _httpClient.SendAsync(request);
        }

        public async Task DeleteAsync(string url)
        {
            await _httpClient.DeleteAsync(url);
        }

        public async Task<TR> DeleteAsync<T, TR>(string url, T source)
        {
            // Builds the request the same way as the body-carrying DeleteAsync above, but reads
            // the JSON response on success.
            var request = new HttpRequestMessage()
            {
                Content = source.ToStringContent(),
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_httpClient.BaseAddress?.ToString() + url)
            };
            var response = await _httpClient.SendAsync(request);

            return response.IsSuccessStatusCode
                ? await response.Content.ReadFromJsonAsync<TR>(JsonExtensions.DefaultJsonOption)
                : default;
        }
    }
}
