/*
 * Routes generic storage calls, chosen by a store name string, to one of five typed tables on the
 * injected `db` declaration: ClientsLogs, ServerLogs, Dummy, Languages and UserGroups. Each public
 * method switches on that name and converts keys or values to the table's own types through `as`,
 * `Parse` or casts via `object`. Every call is logged, and every exception is caught, logged and
 * turned into a fallback (default, empty collection or false), so callers get results instead of
 * exceptions. The two `AddLog` overloads write to ClientsLogs and first trim its oldest entries
 * once the key spread reaches 100.
 */
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Shared.Data;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Storage
{

    /// <summary>
    /// Default Db dexie storage
    /// </summary>
    public class DefaultDbDexieStorage : IDbStorage
    {
        /// <summary>
        /// Table handle used by every method; each store name maps to one of its members.
        /// </summary>
        DefaultDbDexieDeclaration db;

        /// <summary>
        /// Receives an information entry at the start of each call and the caught exception in
        /// every catch block.
        /// </summary>
        ILogger<DefaultDbDexieStorage> logger;

        /// <summary>
        /// To construct
        /// </summary>
        /// <param name="indexedDb"></param>
        /// <param name="logger"></param>
        public DefaultDbDexieStorage(DefaultDbDexieDeclaration indexedDb, ILogger<DefaultDbDexieStorage> logger)
        {
            // References are stored as given, with no null check, so a null argument surfaces
            // later as a caught exception inside each method.
            this.db = indexedDb;
            this.logger = logger;
        }

        /// <summary>
        /// Get Max primary key for a given store
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="dbStore"></param>
        /// <returns></returns>
        public async ValueTask<TKey> GetMaxKey<TKey>(string dbStore, CancellationToken ct = default)
        {
            // The key array is reduced with Max, then cast through `object` to TKey. That unboxing
            // cast needs TKey to match the store's key type exactly, for example int for
            // ClientsLogs; a mismatch throws and ends in the catch, returning default.
            try
            {
                logger.LogInformation($"GetMaxKey<{typeof(TKey).Name}>({dbStore})");
                // An empty table of value-type keys (int or Guid) makes Max throw, so the caller
                // gets default from the catch. An unknown store name returns default without any
                // error logged.
                return dbStore switch
                {
                    "ClientsLogs" => (TKey)(object)(await db.ClientsLogs.PrimaryKeys(ct)).Max(),

                    "ServerLogs" => (TKey)(object)(await db.ServerLogs.PrimaryKeys(ct)).Max(),

                    "Dummy" => (TKey)(object)(await db.Dummy.PrimaryKeys(ct)).Max(),

                    "Languages" => (TKey)(object)(await db.Languages.PrimaryKeys(ct)).Max(),

                    "UserGroups" => (TKey)(object)(await db.UserGroups.PrimaryKeys(ct)).Max(),

                    _ => default,
                };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(GetMaxKey));
                return default;
            }
        }


        /// <summary>
        /// Get all primary keys for a given store
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="dbStore"></param>
        /// <returns></returns>
        public async ValueTask<TKey[]> GetPrimaryKeys<TKey>(string dbStore, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"GetPrimaryKeys<{typeof(TKey).Name}>({dbStore})");

                TKey[] result;
                // `as TKey[]` yields null when the stored key array is not a TKey[]; for example,
                // asking for long keys from the int-keyed ClientsLogs returns null rather than an
                // empty array.
                switch (dbStore)
                {
                    case "ClientsLogs":
                        result = await db.ClientsLogs.PrimaryKeys(ct) as TKey[];
                        break;
                    case "ServerLogs":
                        result = await db.ServerLogs.PrimaryKeys(ct) as TKey[];
                        break;
                    case "Dummy":
                        result = await db.Dummy.PrimaryKeys(ct) as TKey[];
                        break;
                    case "Languages":
                        result = await db.Languages.PrimaryKeys(ct) as TKey[];
                        break;
                    case "UserGroups":
                        result = await db.UserGroups.PrimaryKeys(ct) as TKey[];
                        break;
                    default:
                        // Unknown store names fall through to an empty array.
                        result = [];
                        break;
                }
                return result;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(GetPrimaryKeys));
                return [];
            }
        }


        /// <summary>
        /// Delete all objects in the server logs and user groups stores, and optionally in the client logs store
        /// </summary>
        /// <returns></returns>
        public async Task<bool> DeleteAll(bool includeClientLogs = false, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation("DeleteAll() " + nameof(DefaultDbDexieStorage));
                // Keys are read first and BulkDelete runs only when there are any. Dummy and
                // Languages are never touched by this overload.
                var serverLogsKeys = await this.db.ServerLogs.PrimaryKeys(ct);
                if (serverLogsKeys.Length > 0)
                {
                    await this.db.ServerLogs.BulkDelete(serverLogsKeys);
                }

                var userGroupsKeys = await this.db.UserGroups.PrimaryKeys(ct);
                if (userGroupsKeys.Length > 0)
                {
                    await this.db.UserGroups.BulkDelete(userGroupsKeys);
                }

                // Stores are emptied in order: ServerLogs, UserGroups, then ClientsLogs if
                // requested. A failure part way leaves the earlier stores already emptied and
                // returns false.
                if (includeClientLogs)
                {
                    var clientLogsKeys = await this.db.ClientsLogs.PrimaryKeys(ct);
                    if (clientLogsKeys.Length > 0)
                    {
                        await this.db.ClientsLogs.BulkDelete(clientLogsKeys);
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(DeleteAll));
                return false;
            }
        }

        /// <summary>
        /// Delete all objects in a given store
        /// </summary>
        /// <returns></returns>
        public async ValueTask<bool> DeleteAll(string dbStore, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation("DeleteAll(" + dbStore + ")");
                // Each branch starts a Clear on one table. A null task marks an unknown store
                // name, which makes the method return false instead of true.
                Task? deleteTask = dbStore switch
                {
                    "ClientsLogs" => db.ClientsLogs.Clear(ct),
                    "ServerLogs" => db.ServerLogs.Clear(ct),
                    "Dummy" => db.Dummy.Clear(ct),
                    "Languages" => db.Languages.Clear(ct),
                    "UserGroups" => db.UserGroups.Clear(ct),
                    _ => null,
                };
                if (deleteTask != null)
                {
                    await deleteTask;
                    return true;
                }
                return false;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(DeleteAll));
                return false;
            }
        }


        /// <summary>
        /// Get values
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbStore"></param>
        /// <returns></returns>
        public async ValueTask<List<T>> GetAll<T>(string dbStore, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"GetAll<{typeof(T).Name}>({dbStore})");

                // `as List<T>` gives null when T is not the store's record type, and `??` turns
                // that into an empty list. A type mismatch therefore looks the same to the caller
                // as an empty store.
                return dbStore switch
                {
                    "ClientsLogs" => await this.db.ClientsLogs.ToList(ct) as List<T> ?? new List<T>(),

                    "ServerLogs" => await this.db.ServerLogs.ToList(ct) as List<T> ?? new List<T>(),

                    "Dummy" => await this.db.Dummy.ToList(ct) as List<T> ?? new List<T>(),

                    "Languages" => await this.db.Languages.ToList(ct) as List<T> ?? new List<T>(),

                    "UserGroups" => await this.db.UserGroups.ToList(ct) as List<T> ?? new List<T>(),

                    _ => new List<T>(),

                };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(GetAll));
                return new List<T>();
            }
        }

        /// <summary>
        /// Get one value for a given key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbStore"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public async ValueTask<T?> GetFirst<T, TKey>(string dbStore, TKey? key, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"GetFirst<{typeof(T).Name},{typeof(TKey).Name}>({dbStore},{key})");

                // The key is turned into a string and then parsed into the store's key type: int
                // for ClientsLogs and Dummy, Guid for UserGroups, and the string itself for
                // ServerLogs and Languages. For example, a long key 42 becomes "42" and then int
                // 42. A null key, a failed parse or a T that does not match the record type all
                // end in the catch and return default.
                return dbStore switch
                {
                    "ClientsLogs" => (T?)(object)await this.db.ClientsLogs.Get(int.Parse(key.ToString()), ct),

                    "ServerLogs" => (T?)(object)await this.db.ServerLogs.Get(key.ToString(), ct),

                    "Dummy" => (T?)(object)await this.db.Dummy.Get(int.Parse(key.ToString()), ct),

                    "Languages" => (T?)(object)await this.db.Languages.Get(key.ToString(), ct),

                    "UserGroups" => (T?)(object)await this.db.UserGroups.Get(Guid.Parse(key.ToString()), ct),

                    _ => default,

                };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(GetFirst));
                return default;
            }
        }

        /// <summary>
        /// Save or update one value for a given store
        /// </summary>
        public async ValueTask<bool> UpsertOne<T>(string dbStore, T? value, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"UpsertOne<{typeof(T).Name}>({dbStore},value)");
                // `value as X` passes null to Put when T is not the record type that the store
                // expects. Success is judged only by Put returning a non-null result, which is
                // also logged. An unknown store name yields null and so returns false.
                object? putResult = dbStore switch
                {
                    "ClientsLogs" => await this.db.ClientsLogs.Put(value as ClientLogs, ct),

                    "ServerLogs" => await this.db.ServerLogs.Put(value as ViewLog, ct),

                    "Dummy" => await this.db.Dummy.Put(value as DummyDbModel, ct),

                    "Languages" => await this.db.Languages.Put(value as ViewLanguage, ct),

                    "UserGroups" => await this.db.UserGroups.Put(value as ViewUserGroup, ct),

                    _ => null,
                };
                logger.LogInformation($"UpsertOne<{typeof(T).Name}>({dbStore},value) => {putResult}");
                return putResult != null;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(UpsertOne));
                return false;
            }
        }

        /// <summary>
        /// Save or update multiple items for a given store 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dbStore"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public async ValueTask<bool> UpsertMany<T>(string dbStore, IEnumerable<T>? value, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"UpsertMany<{typeof(T).Name}>({dbStore},value)");
                // Same pattern as UpsertOne, applied to a whole sequence. The method returns true
                // whenever BulkPut produces a non-null result; the item count is not checked.
                object? putResult = dbStore switch
                {
                    "ClientsLogs" => await this.db.ClientsLogs.BulkPut(value as IEnumerable<ClientLogs>, ct),

                    "ServerLogs" => await this.db.ServerLogs.BulkPut(value as IEnumerable<ViewLog>, ct),

                    "Dummy" => await this.db.Dummy.BulkPut(value as IEnumerable<DummyDbModel>, ct),

                    "Languages" => await this.db.Languages.BulkPut(value as IEnumerable<ViewLanguage>, ct),

                    "UserGroups" => await this.db.UserGroups.BulkPut(value as IEnumerable<ViewUserGroup>, ct),

                    _ => null,
                };
                logger.LogInformation($"UpsertMany<{typeof(T).Name}>({dbStore},value) => {putResult}");
                return putResult != null;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(UpsertMany));
                return false;
            }
        }


        /// <summary>
        /// Delete one item for a given store and a given key
        /// </summary>
        public async ValueTask<bool> DeleteOne<TKey>(string dbStore, TKey? key, CancellationToken ct = default)
        {
            try
            {
                logger.LogInformation($"DeleteOne<{typeof(TKey).Name}>({dbStore},{key})");

                // Keys are parsed exactly as in GetFirst. A null key or a key that fails to parse
                // throws inside the switch and returns false from the catch.
                Task? deleteTask = dbStore switch
                {
                    "ClientsLogs" => db.ClientsLogs.Delete(int.Parse(key.ToString()), ct),

                    "ServerLogs" => db.ServerLogs.Delete(key.ToString(), ct),

                    "Dummy" => db.Dummy.Delete(int.Parse(key.ToString()), ct),

                    "Languages" => db.Languages.Delete(key.ToString(), ct),

                    "UserGroups" => db.UserGroups.Delete(Guid.Parse(key.ToString()), ct),

                    _ => null,
                };

                // False here means only that the store name was unknown. For a known store, the
                // method returns true once the delete task finishes without throwing.
                bool isFoundDeleteTask = deleteTask != null;
                if (isFoundDeleteTask)
                {
                    await deleteTask!;
                }
                else
                {
                    logger.LogWarning($"DeleteOne<{typeof(TKey).Name}>({dbStore},{key}) => isFoundDeleteTask == false");
                }
                return isFoundDeleteTask;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(DefaultDbDexieStorage) + "." + nameof(DeleteOne));
                return false;
            }
        }

        /// <summary>
        /// Add a new log
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public async ValueTask AddLog(Exception exception, string where, CancellationToken ct = default)
        {
            try
            {
                // Delete old values

                int[] allKeys = Array.Empty<int>();
                // A failure to read the keys is swallowed on purpose, so trimming is skipped but
                // the new log entry is still added.
                try
                {
                    allKeys = await this.db.ClientsLogs.PrimaryKeys(ct);
                }
                catch
                {
                }
                if (allKeys == null)
                    allKeys = Array.Empty<int>();

                // maxPrimaryKey is used only to measure the spread of keys against minPrimaryKey.
                int maxPrimaryKey = 0;
                if (allKeys.Length > 0)
                {
                    maxPrimaryKey = allKeys.Max();
                    var minPrimaryKey = allKeys.Min();
                    // Trimming starts when max − min reaches 100. With keys 1..100 the difference
                    // is −99 and nothing is deleted. With keys 1..101 it is −100, so keys 1
                    // through 50 are removed. Enumerable.Range lists 50 consecutive keys from the
                    // minimum, whether or not each one exists.
                    if (minPrimaryKey - maxPrimaryKey <= -100)
                    {
                        await this.db.ClientsLogs.BulkDelete(Enumerable.Range(minPrimaryKey, 50), ct);
                    }
                }

                // Add new entry
                var newKey = await this.db.ClientsLogs.Add(new ClientLogs()
                {
                    Where = where,
                    Exception = new ClientLogException()
                    {
                        Type = exception.GetType().ToString(),
                        HelpLink = exception.HelpLink,
                        HResult = exception.HResult.ToString(),
                        InnerExceptionMessage = exception.InnerException?.Message,
                        Message = exception.Message,
                        Source = exception.Source,
                        StackTrace = exception.StackTrace,
                        TargetSiteName = exception.TargetSite?.Name,
                    }
                }, ct);
                // The logged result is whatever Add returned for the new entry.
                logger.LogInformation($"{nameof(AddLog)}() add logs result = {newKey}, where {where}");
            }
            catch (Exception exceptionLog)
            {
                // Errors are only written to the ILogger and are not rethrown, so callers of
                // AddLog never see a failure.
                logger.LogError(exceptionLog, nameof(DefaultDbDexieStorage) + "." + nameof(AddLog));
            }
        }

        /// <summary>
        /// Add a simple message to Log
        /// </summary>
        /// <param name="message"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public async ValueTask AddLog(string message, string where, CancellationToken ct = default)
        {

            // Same trimming and error handling as the exception overload. The difference is that
            // it stores the text in WarningMessage and leaves Exception null.
            try
            {
                // Delete old values

                int[] allKeys = Array.Empty<int>();
                // As in the other overload, a failure to read the keys only skips trimming and
                // does not stop the add.
                try
                {
                    allKeys = await this.db.ClientsLogs.PrimaryKeys(ct);
                }
                catch
                {
                }
                if (allKeys == null)
                    allKeys = Array.Empty<int>();

                int maxPrimaryKey = 0;
                if (allKeys.Length > 0)
                {
                    maxPrimaryKey = allKeys.Max();
                    var minPrimaryKey = allKeys.Min();
                    // Same rule as above: once max − min reaches 100, the 50 lowest consecutive
                    // keys starting at the minimum are deleted.
                    if (minPrimaryKey - maxPrimaryKey <= -100)
                    {
                        await this.db.ClientsLogs.BulkDelete(Enumerable.Range(minPrimaryKey, 50), ct);
                    }
                }

                // Add new entry
                var newKey = await this.db.ClientsLogs.Add(new ClientLogs()
                {
                    Where = where,
                    Exception = null,
                    WarningMessage = message
                }, ct);
                logger.LogInformation($"{nameof(AddLog)}() add logs result = {newKey}, where {where}");
            }
            catch (Exception exceptionLog)
            {
                // A failure to store the message is logged here and swallowed, so callers are
                // never notified.
                logger.LogError(exceptionLog, nameof(DefaultDbDexieStorage) + "." + nameof(AddLog));
            }

        }
    }
}
