/*
 * Exports data as browser file downloads. It reads one record or a whole store from local storage
 * and serializes it as indented JSON, or it takes a payload or decodes base64, then hands the
 * bytes to the download service. Every export method returns null on success and an invalid
 * WebResult carrying the exception on failure. A download that reports false is only logged as a
 * warning and still counts as success. The storage is resolved once per instance from DbType's
 * type name.
 */
using System.Text.Json;
using System.Net;
using Blazor.DownloadFileFast.Interfaces;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Json;

namespace Landeza.Client.SharedComponents.Services;

public class ExportService<DbType>(
    DbHelper.DbResolver dbResolver,
    IBlazorDownloadFileService blazorDownloadFileService,
    ILoggingService loggingService)
    : IExportService<DbType>
    where DbType : IDbStorage
{
    private readonly IBlazorDownloadFileService _blazorDownloadFileService = blazorDownloadFileService;
    private readonly ILoggingService _loggingService = loggingService;
    /// <summary>
    /// Looked up once from DbType's short type name, without namespace, and reused by every export
    /// in this instance.
    /// </summary>
    private readonly IDbStorage dbStorage = dbResolver.Invoke(typeof(DbType).Name);

    public async Task<WebResult> ExportSingle<T, TKey>(string dbStore, string fileName, TKey id, CancellationToken ct = default)
    {
        try
        {
            var payload = await dbStorage.GetFirst<T, TKey>(dbStore, id, ct);
            var content = JsonSerializer.SerializeToUtf8Bytes(payload, JsonOptions);
            var downloadResult = await _blazorDownloadFileService.DownloadFileAsync(fileName, content, "application/json");
            if (!downloadResult)
            {
                // nameof on the generic class yields just "ExportService", so the type arguments
                // are appended by hand to make the log context name the store and record types.
                await _loggingService.ProcessWarning($"downloadResult={downloadResult}", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportSingle)}<{typeof(T).Name},{typeof(TKey).Name}>({dbStore},{fileName},{id})", ct);
            }
        }
        catch (Exception ex)
        {
            // The exception itself travels only in the returned result; the log gets a fixed
            // message plus the call context.
            await _loggingService.ProcessError("Error at export", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportSingle)}<{typeof(T).Name},{typeof(TKey).Name}>({dbStore},{fileName},{id})", ct);
            return new WebResult().Invalidate("", (int)HttpStatusCode.BadRequest, ex);
        }

        // Null, not a valid result, signals success to callers.
        return null;
    }

    public async Task<WebResult> ExportData<T>(string fileName, T payload, string mimeType = "application/json", CancellationToken ct = default)
    {
        try
        {
            // A byte[] payload is downloaded as is, so raw files pass through under any mimeType;
            // everything else becomes indented JSON.
            var content = payload is byte[] bytes ? bytes : JsonSerializer.SerializeToUtf8Bytes(payload, JsonOptions);
            var downloadResult = await _blazorDownloadFileService.DownloadFileAsync(fileName, content, mimeType);
            if (!downloadResult)
            {
                await _loggingService.ProcessWarning($"downloadResult={downloadResult}", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportData)}<{typeof(T).Name}>({fileName},payload)", ct);
            }
        }
        catch (Exception ex)
        {
            await _loggingService.ProcessError("Error at export", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportData)}<{typeof(T).Name}>({fileName},payload)", ct);
            return new WebResult().Invalidate("", (int)HttpStatusCode.BadRequest, ex);
        }

        return null;
    }

    public async Task<WebResult> ExportFile(string fileName, string base64, string mimeType, CancellationToken ct = default)
    {
        try
        {
            // Input that is not valid base64 throws FormatException here, and the catch turns it
            // into an invalid result.
            var content = Convert.FromBase64String(base64);
            var downloadResult = await _blazorDownloadFileService.DownloadFileAsync(fileName, content, mimeType);
            if (!downloadResult)
            {
                await _loggingService.ProcessWarning($"downloadResult={downloadResult}", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportFile)}({fileName},payload,{mimeType})", ct);
            }
        }
        catch (Exception ex)
        {
            await _loggingService.ProcessError("Error at export", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportFile)}({fileName},payload,{mimeType})", ct);
            return new WebResult().Invalidate("", (int)HttpStatusCode.BadRequest, ex);
        }

        return null;
    }

    public async Task<WebResult> ExportAll<T>(string dbStore, string fileName, CancellationToken ct = default)
    {
        try
        {
            // The whole store is read into memory and serialized in one piece before the download
            // starts.
            var list = await dbStorage.GetAll<T>(dbStore, ct);
            var content = JsonSerializer.SerializeToUtf8Bytes(list, JsonOptions);
            var downloadResult = await _blazorDownloadFileService.DownloadFileAsync(fileName, content, "application/json");
            if (!downloadResult)
            {
                await _loggingService.ProcessWarning($"downloadResult={downloadResult}", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportAll)}<{typeof(T).Name}>({dbStore},{fileName})", ct);
            }
        }
        catch (Exception ex)
        {
            await _loggingService.ProcessError("Error at export", $"{nameof(ExportService<DbType>)}<{typeof(DbType).Name}>.{nameof(ExportAll)}<{typeof(T).Name}>({dbStore},{fileName})", ct);
            return new WebResult().Invalidate("", (int)HttpStatusCode.BadRequest, ex);
        }

        return null;
    }

    /// <summary>
    /// Declared last but only read inside methods, so initialization order does not matter.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = LandezaJson.Indented;
}
