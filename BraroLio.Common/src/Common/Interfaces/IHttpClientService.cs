/*
 * Declares asynchronous HTTP calls by verb, where T is the request body type and TR or R is the
 * type the response is read as. Overloads without a response type return no content.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Interfaces
{
    public interface IHttpClientService
    {
        Task DeleteAsync(string url);

        Task<TR> DeleteAsync<TR>(string url);

        Task<TR> DeleteAsync<T, TR>(string url, T source);

        Task<TR> GetAsync<TR>(string url);

        Task<Stream> GetStreamAsync(string url);

        Task<TR> GetAsAnonymousAsync<TR>(string url);

        /// <summary>
        /// Sends already built multipart content instead of a serialized object.
        /// </summary>
        Task<R> PostFileAsync<R>(string url, MultipartFormDataContent content);

        Task<TR> PostAsync<T, TR>(string url, T source);

        Task PostAsync<T>(string url, T source);

        Task PostAsync(string url);

        Task<TR> PostAsync<TR>(string url);

        Task<TR> PutAsync<T, TR>(string url, T source);

        Task PutAsync<T>(string url, T source);

        Task DeleteAsync<T>(string url, T source);
    }
}
