/*
 * Async-shaped contract for get, set, remove and get-or-create caching by string key, with
 * optional per-entry MemoryCacheEntryOptions.
 */
using Microsoft.Extensions.Caching.Memory;

namespace BraroLio.Portal.Service.Cache;

public interface ICacheManager
{
    // NOT SUPPORT DISTRIBUTED CACHE
    Task<T> GetOrSetAsync<T>(string key, Func<Task<T>> func, MemoryCacheEntryOptions? options = null);

    Task RemoveAsync(string key);

    Task<T> GetAsync<T>(string key);

    Task<T> SetAsync<T>(string key, T value, MemoryCacheEntryOptions? options = null);
}
