/*
 * Defines a cache-fronted store: it holds an IDbStorage in a settable DbStorage property, reads
 * and writes whole lists by store name, and can drop entries from the memory cache only or wipe
 * the database. It also reads and writes single local-storage values in both asynchronous and
 * synchronous forms.
 */
namespace Landeza.Client.SharedComponents.Storage;

/// <summary>
/// The two-level store of <see cref="UpdatedStorage{DbType}"/>: memory cache over IndexedDB and local storage.
/// </summary>
public interface IUpdatedStorage<DbType> where DbType : IDbStorage
{
    IDbStorage DbStorage { get; set; }
    ValueTask<List<T>?> GetAll<T>(string dbStore, CancellationToken ct = default);
    ValueTask SetAll<T>(string dbStore, IEnumerable<T> values, bool isCacheOnly = false, bool replace = false, CancellationToken ct = default);
    ValueTask RefreshCacheOnly<T>(string dbStore, CancellationToken ct = default);
    /// <summary>
    /// Because cache is a params array, a call with no names passes an empty array.
    /// </summary>
    void RemoveFromMemoryCache(params string[] cache);
    ValueTask<bool> RemoveAllFromIndexedDb(bool includeClientLogs = false, CancellationToken ct = default);
    ValueTask<T?> GetLocal<T>(string store, CancellationToken ct = default) where T : class;
    T? GetLocalSync<T>(string store) where T : class;
    ValueTask SetLocal<T>(string store, T value, CancellationToken ct = default);
    void SetLocalSync<T>(string store, T value);
}
