/*
 * Layers an in-memory cache over two backing stores: Blazored local storage for single values and
 * the injected database storage for lists of records. Reads check the memory cache first and fill
 * it from the backing store on a miss. Writes go to the backing store first and then to the cache,
 * and every cache entry is kept for 365 days. List stores whose name contains "CacheOnly" live
 * only in memory. Local reads of "ThemeSettings" or "PrivateCacheData" that find nothing create,
 * save and return a default instance.
 */
using Blazored.LocalStorage;
using Microsoft.Extensions.Caching.Memory;
using Landeza.Client.SharedComponents.Models;

namespace Landeza.Client.SharedComponents.Storage;

public class UpdatedStorage<DbType> : IUpdatedStorage<DbType> where DbType : IDbStorage
{
    private ILocalStorageService _localStorage;
    private ISyncLocalStorageService _syncLocalStorage;
    private IMemoryCache _memoryCache;

    public IDbStorage DbStorage { get; set; }

    public UpdatedStorage(ILocalStorageService localStorage
        , ISyncLocalStorageService syncLocalStorage
        , IMemoryCache memoryCache
        , DbType db)
    {
        _localStorage = localStorage;
        _syncLocalStorage = syncLocalStorage;
        _memoryCache = memoryCache;
        DbStorage = db;
    }

    public async ValueTask<List<T>?> GetAll<T>(string dbStore
        , CancellationToken ct = default)
    {
        // These stores never touch the database. A miss returns an empty list, and a hit returns a
        // ToList copy, so callers cannot change the cached list.
        if (dbStore.Contains("CacheOnly")) //always from memory cache
        {
            return _memoryCache.Get<List<T>>(dbStore)?.ToList() ?? [];
        }

        var dbData = _memoryCache.Get<List<T>>(dbStore);

        if (dbData == null)
        {
            dbData = await DbStorage.GetAll<T>(dbStore, ct);
            // A null from the database is not cached, so the next call queries the database again.
            if (dbData is not null)
            {
                // The list cached here is the same instance that is returned to the caller, unlike
                // on the CacheOnly path.
                _memoryCache.Set(dbStore, dbData, TimeSpan.FromDays(365));
            }
        }
        return dbData;
    }

    public async ValueTask SetAll<T>(string dbStore
        , IEnumerable<T> values
        , bool isCacheOnly = false
        , bool replace = false
        , CancellationToken ct = default)
    {
        // The cache holds a list, as the reads look it up.
        var list = values as List<T> ?? values.ToList();

        // isCacheOnly keeps any store in memory only, not just stores whose name contains
        // "CacheOnly".
        if (isCacheOnly || dbStore.Contains("CacheOnly"))
        {
            _memoryCache.Set(dbStore, list, TimeSpan.FromDays(365));
            return;
        }

        // With replace, the store is emptied first, so records absent from values disappear.
        // Without it, older records stay in the database while the cache holds only the new
        // values.
        if(replace)
            await DbStorage.DeleteAll(dbStore, ct);
        await DbStorage.UpsertMany(dbStore, list, ct);
        _memoryCache.Set(dbStore, list
            , TimeSpan.FromDays(365));
    }

    public void SetAddOneCacheOnly<T>(string dbStore
        , T value) 
    {
        // The list must already be cached; on a miss Get returns null and Add throws.
        var list = _memoryCache.Get<List<T>>(dbStore);
        list.Add(value);

        _memoryCache.Set(dbStore, list
            , TimeSpan.FromDays(365));
    }

    public async ValueTask RefreshCacheOnly<T>(string dbStore
        , CancellationToken ct = default)
    {
        // Reloads the store from the database into memory and caches an empty list when the
        // database returns null.
        var list = await DbStorage.GetAll<T>(dbStore, ct) ?? [];
        _memoryCache.Set(dbStore, list
            , TimeSpan.FromDays(365));
    }

    public async ValueTask<TKey[]> GetPrimaryKeys<TKey>(string dbStore
        , CancellationToken ct = default)
    {
        return await DbStorage.GetPrimaryKeys<TKey>(dbStore, ct);
    }

    public void RemoveFromMemoryCache(params string[] cache)
    {
        foreach (string s in cache)
        {
            _memoryCache.Remove(s);
        }

        // Only these three names are also removed from local storage; any other name is only
        // evicted from memory.
        if (cache.Contains("PrivateCacheData"))
        {
            _syncLocalStorage.RemoveItem("PrivateCacheData");
        }

        if (cache.Contains("AuthData"))
        {
            _syncLocalStorage.RemoveItem("AuthData");
        }

        if (cache.Contains("ViewUserPolicy"))
        {
            _syncLocalStorage.RemoveItem("ViewUserPolicy");
        }
    }

    public async ValueTask<bool> RemoveAllFromIndexedDb(bool includeClientLogs = false, CancellationToken ct = default)
    {
        return await DbStorage.DeleteAll(includeClientLogs, ct);
    }

    public async ValueTask<T?> GetLocal<T>(string store
        , CancellationToken ct = default) where T : class 
    {
        // The as-cast turns a cached value of another type into null, so the read falls through to
        // local storage.
        T? data = _memoryCache.Get(store) as T;

        if (data is null)
        {
            data = await _localStorage.GetItemAsync<T>(store, ct);
            if (data is not null)
            {
                _memoryCache.Set(store, data, TimeSpan.FromDays(365));
            }
            else
            {
                // Only these two stores get defaults, and any other missing key returns null
                // without caching anything. The default is saved before it is returned, so later
                // reads hit the cache.
                if (store == "ThemeSettings")
                {
                    ThemeSettings defaultSettings = new();
                    await SetLocal("ThemeSettings", defaultSettings, ct);
                    data = defaultSettings as T;
                }
                else if (store == "PrivateCacheData")
                {
                    PrivateCacheData defaultSettings = new();
                    await SetLocal("PrivateCacheData", defaultSettings, ct);
                    data = defaultSettings as T;
                }
            }
        }
        
        return data;
    }

    public T? GetLocalSync<T>(string store) where T : class 
    {
        // Mirrors GetLocal through the synchronous local storage API, for callers that cannot
        // await, such as AccessTokenProvider.
        T? data = _memoryCache.Get(store) as T;

        if (data is null)
        {
            data = _syncLocalStorage.GetItem<T>(store);
            if (data is not null)
            {
                _memoryCache.Set(store, data, TimeSpan.FromDays(365));
            }
            else
            {
                if (store == "ThemeSettings")
                {
                    ThemeSettings defaultSettings = new();
                    SetLocalSync("ThemeSettings", defaultSettings);
                    data = defaultSettings as T;
                }
                else if (store == "PrivateCacheData")
                {
                    PrivateCacheData defaultSettings = new();
                    SetLocalSync("PrivateCacheData", defaultSettings);
                    data = defaultSettings as T;
                }
            }
        }
        
        return data;
    }

    public async ValueTask SetLocal<T>(string store
        , T value
        , CancellationToken ct = default)
    {
        // Local storage is written first, so if that write throws, the cache keeps its previous
        // value.
        await _localStorage.SetItemAsync(store, value, ct);
        _memoryCache.Set(store, value, TimeSpan.FromDays(365));
    }

    public void SetLocalSync<T>(string store
        , T value)
    {
        _syncLocalStorage.SetItem(store, value);
        _memoryCache.Set(store, value, TimeSpan.FromDays(365));
    }
}
