/*
 * Provides a typed get-or-create cache over an injected IMemoryCache, with one synchronous and two
 * asynchronous variants. Each variant prefixes the caller's key with the simple name of T, so the
 * same itemKey stored for two different types gives two entries. On a miss it creates an entry,
 * applies a five-minute absolute expiry plus a change token tied to a static
 * CancellationTokenSource, runs the factory, then stores the result. Reset cancels that shared
 * source, which expires every entry created since the last reset, across all instances. Remove
 * deletes one entry using the same key scheme.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Nito.AsyncEx;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync;
public class QuickConcurrentCache
{
    private readonly IMemoryCache _memCache;
    /// <summary>
    /// Static, so every instance attaches its entries to this one source, and one Reset clears them
    /// all.
    /// </summary>
    private static CancellationTokenSource _resetCacheToken = new CancellationTokenSource();

    public QuickConcurrentCache(IMemoryCache memCache)
    {
        _memCache = memCache;
    }

    /// <summary>
    /// If the key is missing, the factory gets the new entry after the default options are set, so
    /// changes it makes to expiry or priority replace those defaults. The entry is only committed
    /// to the cache when it is disposed, so if the factory throws, nothing is stored.
    /// </summary>
    public T GetOrCreate<T>(string itemKey, Func<ICacheEntry, T> factory)
    {
        var cacheKey = typeof(T).Name + "_" + itemKey;
        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetPriority(CacheItemPriority.Normal)
                .SetAbsoluteExpiration(TimeSpan.FromMinutes(5))
                .AddExpirationToken(new CancellationChangeToken(_resetCacheToken.Token));

        if (!_memCache.TryGetValue(cacheKey, out T returnValue))
        {
            var entry = _memCache.CreateEntry(cacheKey);
            entry.SetOptions(cacheEntryOptions);
            returnValue = factory(entry);
            entry.SetValue(returnValue);
            entry.Dispose();
        }
        return returnValue;
    }

    /// <summary>
    /// Only the awaited result of the AsyncLazy is cached, not the AsyncLazy itself. A hit returns
    /// without calling the factory. If the lazy task faults, the exception propagates before
    /// SetValue and Dispose, so nothing is cached.
    /// </summary>
    public async Task<T> GetOrCreateAsync<T>(string itemKey, Func<ICacheEntry, AsyncLazy<T>> factory)
    {
        var cacheKey = typeof(T).Name + "_" + itemKey;
        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetPriority(CacheItemPriority.Normal)
                .SetAbsoluteExpiration(TimeSpan.FromMinutes(5))
                .AddExpirationToken(new CancellationChangeToken(_resetCacheToken.Token));

        if (_memCache.TryGetValue(cacheKey, out T returnValue))
        {
            return returnValue;
        }
        var entry = _memCache.CreateEntry(cacheKey);
        entry.SetOptions(cacheEntryOptions);
        var evaluated = factory(entry);
        returnValue = await evaluated.Task;
        entry.SetValue(returnValue);
        entry.Dispose();
        return returnValue;
    }

    /// <summary>
    /// Here the factory receives the caller's itemKey rather than the cache entry, so it cannot
    /// change the entry options.
    /// </summary>
    public async Task<T> GetOrCreateAsync<T>(string itemKey, Func<string, Task<T>> factory)
    {
        var cacheKey = typeof(T).Name + "_" + itemKey;
        MemoryCacheEntryOptions cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetPriority(CacheItemPriority.Normal)
                .SetAbsoluteExpiration(TimeSpan.FromMinutes(5))
                .AddExpirationToken(new CancellationChangeToken(_resetCacheToken.Token));

        if (!_memCache.TryGetValue(cacheKey, out T returnValue))
        {
            var entry = _memCache.CreateEntry(cacheKey);
            entry.SetOptions(cacheEntryOptions);
            returnValue = await factory(itemKey);
            entry.SetValue(returnValue);
            entry.Dispose();
        }

        return returnValue;
    }

    /// <summary>
    /// Cancelling the token expires every entry that holds a change token from it. The source is
    /// then replaced so that later entries get a live token. If the current source is already
    /// cancelled, it is only replaced.
    /// </summary>
    public void Reset()
    {
        if (_resetCacheToken != null && !_resetCacheToken.IsCancellationRequested)
        {
            if (_resetCacheToken.Token.CanBeCanceled)
            {
                _resetCacheToken.Cancel();
                _resetCacheToken.Dispose();
            }
        }
        _resetCacheToken = new CancellationTokenSource();
    }

    /// <summary>
    /// The key must be built exactly as the GetOrCreate methods build it, or the entry will not be
    /// found.
    /// </summary>
    public void Remove<T>(string itemKey)
    {
        var cacheKey = typeof(T).Name + "_" + itemKey;
        _memCache.Remove(cacheKey);
    }
}
