/*
 * Export operations tied to a database storage type: one record by key from a store, any payload
 * (JSON by default), a base64 file, or a whole store. Each writes to fileName and returns a
 * WebResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public interface IExportService<DbType> where DbType : IDbStorage
{
    Task<WebResult> ExportSingle<T, TKey>(string dbStore, string fileName, TKey id, CancellationToken ct = default);
    Task<WebResult> ExportData<T>(string fileName, T payload, string mimeType = "application/json", CancellationToken ct = default);
    Task<WebResult> ExportFile(string fileName, string base64, string mimeType, CancellationToken ct = default);
    Task<WebResult> ExportAll<T>(string dbStore, string fileName, CancellationToken ct = default);
}
