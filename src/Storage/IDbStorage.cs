/*
 * Defines an asynchronous store that is addressed by a store-name string: it reads, upserts and
 * deletes entries by key or in bulk, lists the keys, and appends log entries built from a message
 * or an exception together with a location string.
 */
namespace Landeza.Client.SharedComponents.Storage;

/// <summary>
/// An IndexedDB-backed store, addressed by store name.
/// </summary>
public interface IDbStorage
{
    /// <summary>
    /// TKey appears only in the return type, so callers must give it explicitly.
    /// </summary>
    ValueTask<TKey[]> GetPrimaryKeys<TKey>(string dbStore, CancellationToken ct = default);
    /// <summary>
    /// A call with no arguments binds to this overload, because the string overload has no default
    /// for dbStore.
    /// </summary>
    Task<bool> DeleteAll(bool includeClientLogs = false, CancellationToken ct = default);
    ValueTask<bool> DeleteAll(string dbStore, CancellationToken ct = default);
    ValueTask<List<T>> GetAll<T>(string dbStore, CancellationToken ct = default);
    /// <summary>
    /// Neither T nor TKey can be inferred from a null key, so both type arguments are normally
    /// written out.
    /// </summary>
    ValueTask<T?> GetFirst<T, TKey>(string dbStore, TKey? key, CancellationToken ct = default);
    ValueTask<bool> UpsertMany<T>(string dbStore, IEnumerable<T>? value, CancellationToken ct = default);
    ValueTask<bool> DeleteOne<TKey>(string dbStore, TKey? key, CancellationToken ct = default);
    ValueTask AddLog(Exception exception, string where, CancellationToken ct = default);
    ValueTask AddLog(string message, string where, CancellationToken ct = default);
}
