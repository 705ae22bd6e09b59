/*
 * Caches values in process through IMemoryCache behind task-returning methods; each method runs
 * synchronously and returns an already completed task.
 */
using Microsoft.Extensions.Caching.Memory;

namespace BraroLio.Portal.Service.Cache;

public class CacheManager : ICacheManager
{
    private readonly IMemoryCache _cache;
    private readonly MemoryCacheEntryOptions _defaultOptions;

    public CacheManager(IMemoryCache cache)
    {
        _cache = cache;
        // Used whenever a caller passes no options, so such entries expire 60 minutes after they
        // are set.
        _defaultOptions = new MemoryCacheEntryOptions()
            .SetAbsoluteExpiration(TimeSpan.FromMinutes(60));
    }

    public async Task<T> GetOrSetAsync<T>(string key, Func<Task<T>> func, MemoryCacheEntryOptions? options = null)
    {
        var cached = await GetAsync<T>(key);
        // GetAsync yields default on a miss; only a non-null value skips the factory.
        if (cached != null)
        {
            return cached;
        }

        var result = await func();
        if (options == null)
        {
            options = _defaultOptions;
        }

        // Set replaces any existing entry under the same key.
        _cache.Set(key, result, options);
        return result;
    }

    public Task<T> GetAsync<T>(string key)
    {
        return Task.FromResult(_cache.TryGetValue(key, out T? result) ? result! : default!);
    }

    public Task RemoveAsync(string key)
    {
        _cache.Remove(key);
        return Task.CompletedTask;
    }

    public Task<T> SetAsync<T>(string key, T value, MemoryCacheEntryOptions? options = null)
    {
        if (options == null)
        {
            options = _defaultOptions;
        }

        _cache.Set(key, value, options);
        // Returns the same value it stored, so callers can use it directly.
        return Task.FromResult(value);
    }
}
