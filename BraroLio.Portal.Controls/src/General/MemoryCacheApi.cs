/*
 * Caches backend API results in IMemoryCache under lowercase composite keys, with a 30-minute
 * expiry by default. GetFromCache is the core path: check the cache, take a per-key semaphore on a
 * miss, check again, then call the backend and store the result. MyLoginData and MyUserData add
 * their own static semaphore around this, so those calls run one at a time across all users. Their
 * isForce path refetches and overwrites the entry. All semaphores are static and shared by every
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.Extensions;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Claims;
using System.Web;
using Microsoft.Extensions.Caching.Memory;
using BraroLio.Portal.ClientSecurityService;
using System.Threading;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Controls.General;

public class MemoryCacheApi(
    AlsalioPortalService parent, 
    BraroLio.Portal.Model.Interface.IService service, 
    IMemoryCache memoryCache)
{
    private readonly IService _apiService = service;
    private readonly IMemoryCache _memoryCache = memoryCache;
    private readonly AlsalioPortalService _parent = parent;

    /// <summary>
    /// The lock is global rather than per user. It is always taken before any per-key lock in
    /// GetFromCache, and the two locks are always taken in that order.
    /// </summary>
    private static readonly SemaphoreSlim MyLoginDataSemaphoreSlim = new (1, 1);
    public async Task<LoginDataDto> MyLoginData(string loginId, bool isForce = false)
    {
        await MyLoginDataSemaphoreSlim.WaitAsync();  // Wait until the semaphore is available if two calls are coming in at the same time
        try
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} MyLoginData - pre");
            // For example, Key("login", "Abc") gives "login~abc".
            string key = Key("login", loginId);
            if (!isForce)
            {
                return await GetFromCache(key, async () => await _apiService.Me.MyDataAsync());
            }
            // The forced path bypasses the per-key lock and writes directly with the same
            // 30-minute expiry.
            LoginDataDto result = await _apiService.Me.MyDataAsync();
            _memoryCache.Set(key, result, new TimeSpan(0, 30, 0));
            return result;
        }
        finally
        {
            MyLoginDataSemaphoreSlim.Release();  // We have the data we need; Allow other calls in.
        }
    }




    private static readonly SemaphoreSlim myUserDataSemaphoreSlim = new(1, 1);  
    public async Task<UserDataDto> MyUserData(string org, string loginId, bool isForce)
    {
        await myUserDataSemaphoreSlim.WaitAsync();  // Wait until the semaphore is available if two calls are coming in at the same time
        try
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} MyUserData - pre");
            // Nested keys escape the inner separator: Key("User", "Org1", "Id") becomes
            // Key("user~org1", "id"), which gives "user|org1~id".
            string key = Key("User", org, loginId);
            if (!isForce)
            {
                return await GetFromCache(key, async () => await _apiService.Org[org].Me.DataAsync());
            }

            UserDataDto result = await _apiService.Org[org].Me.DataAsync();
            _memoryCache.Set(key, result, new TimeSpan(0, 30, 0));
            return result;
        }
        finally
        {
            myUserDataSemaphoreSlim.Release();  // We have the data we need; Allow other calls in.
        }
    }

    public async Task<QueryResult<CustomerAccountDto>> GetAccountForCustomer(string org, string customerCode)
    {
        // customerCode is part of the key, so each customer's accounts are cached separately per
        // org.
        return await GetFromCache(Key("Accounts", org, customerCode), async () => await _apiService.Org[org].Customer[customerCode].GetAccountByCustomerCodeAsync());
    }
    public async Task<QueryResult<OrgItemDto>> GetOrganizations()
    {
        return await GetFromCache(Key("Portal", "Organizations"), async () => await _apiService.Org.ListAsync());
    }
    public async Task<QueryResult<ResourceItemDto>> GetResources(string org, bool isForceReload)
    {
        // Only this listing lets the caller force a reload through GetFromCache.
        return await GetFromCache(Key("Portal", "Resources", org), async () => await _apiService.Org[org].Resource.ListAsync(), isForceReload: isForceReload);
    }
    public async Task<QueryResult<UserItemDto>> GetNonAdminUsers(string org)
    {
        // Non-admin and full user lists use separate keys; each stores a single page of
        // Options.MaxPageSize items.
        return await GetFromCache(Key("Portal", "NonAdminUsers", org), async () => await _apiService.Org[org].User.ListAsync(new UserQueryDto { PageSize = Options.MaxPageSize, IsAdmin = false }));
    }
    public async Task<QueryResult<UserItemDto>> GetUsers(string org)
    {
        return await GetFromCache(Key("Portal", "Users", org), async () => await _apiService.Org[org].User.ListAsync(new UserQueryDto { PageSize = Options.MaxPageSize }));
    }

    /// <summary>
    /// The key holds only the org, so login and orgId are read only on a cache miss, and the stored
    /// list is then returned to any caller for that org.
    /// </summary>
    public async Task<QueryResult<GroupItemDto>> GetGroups(LoginDataDto login, int orgId, string org)
    {
        return await GetFromCache(Key("Portal", "Groups", org), async () => 
        {
            // A global admin flag, or admin rights in the org whose id matches orgId, fetches
            // every group; otherwise only the caller's own groups are fetched.
            if (login.IsAlsalioAdmin || login.Orgs.Any(o => o.IsAdmin && o.OrgId == orgId))
                return await _apiService.Org[org].Group.ListAsync();

            return await _apiService.Org[org].Me.Groups.ListAsync();
        });
    }

    public async Task<QueryResult<MarketDataItemDto>> GetMarkets()
    {
        return await GetFromCache(Key("Portal", "Markets"), async () => await _apiService.Core.Market.ListAsync());
    }

    /// <summary>
    /// Both parts are lowercased. A '~' in the first part becomes '|' and one in the second becomes
    /// '*', so only the joining separator remains a '~'.
    /// </summary>
    private static string Key(string a, string b)
    {
        return a.ToLower().Replace("~", "|") + @"~" + b.ToLower().Replace('~', '*');
    }
    private static string Key(string a, string b, string c)
    {
        return Key(Key(a, b), c);
    }

    /// <summary>
    /// One semaphore is added per key on its first miss; nothing in this class removes entries.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> CacheKeySemaphores = new();
    private async Task<T> GetFromCache<T>(string key, Func<Task<T>> backend, int timeoutMins = 30, bool isForceReload = false)
    {
        if (!isForceReload)
        {
            if (_memoryCache.TryGetValue(key, out T result))
            {
                return result;
            }
        }

        // Concurrent misses on the same key queue here, and only the first calls the backend; the
        // rest find its result on the second check.
        var semaphore = CacheKeySemaphores.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
        await semaphore.WaitAsync(); // Wait until we can get a lock.
        try
        {
            // A forced reload skips the re-check, so every queued forced caller hits the backend
            // in turn.
            if (!isForceReload)
            {
                // Another process must have filled the cache while we were waiting, lets use that
                if (_memoryCache.TryGetValue(key, out T result))
                {
                    return result;
                }
            }

            // Get a fresh set of data from the back end service.
            T result2 = await backend.Invoke();
            // Set with a TimeSpan gives an expiry relative to now, so an entry lives timeoutMins
            // minutes from its last write.
            _memoryCache.Set(key, result2, new TimeSpan(0, timeoutMins, 0));
            return result2;
        }
        finally
        {
            // Releasing in finally keeps a backend exception from locking the key; the exception
            // propagates and nothing is cached.
            semaphore.Release();
        }
    }
}
