/*
 * Process only writes to the console logger. ProcessError and ProcessWarning first persist the
 * entry in the local database storage, then write it to the logger. If storage fails there, the
 * logger line for the original message is skipped and the storage exception is logged instead, so
 * those failures stay inside the service.
 */
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Storage;

namespace Landeza.Client.SharedComponents.Services;

public class LoggingService : ILoggingService
{
  private IUpdatedStorage<DefaultDbDexieStorage> _updatedStorage;
  private ILogger<LoggingService> _logger;

  public LoggingService(IUpdatedStorage<DefaultDbDexieStorage> updatedStorage, ILogger<LoggingService> logger)
  {
    _updatedStorage = updatedStorage;
    _logger = logger;
  }

  public void Process(string message, string? where = null, LogLevel level = LogLevel.Information)
  {
    // A null location is shown as "N/A"; the placeholders are filled by position.
    _logger.Log(level, "[{0}] {1}", where ?? "N/A", message);
  }

  public async ValueTask ProcessError(Exception ex, string where, CancellationToken ct = default)
  {
    try
    {
      await _updatedStorage.DbStorage.AddLog(ex, where, ct);
      _logger.LogError($"[{where}] {ex}");
    }
    catch (Exception exception)
    {
      _logger.LogError(exception, nameof(LoggingService)+ "." + nameof(ProcessError));
    }
  }
  public async ValueTask ProcessError(string message, string where, CancellationToken ct = default)
  {
    try
    {
      await _updatedStorage.DbStorage.AddLog(message, where, ct);
      _logger.LogError($"[{where}] {message}");
    }
    catch (Exception exception)
    {
      _logger.LogError(exception, nameof(LoggingService)+ "." + nameof(ProcessError));
    }

  }
  public async ValueTask ProcessWarning(string message, string where, CancellationToken ct = default)
  {
    try
    {
      // Warnings are stored through the same AddLog call as string errors.
      await _updatedStorage.DbStorage.AddLog(message, where, ct);
      _logger.LogWarning(where + ": " + message);
    }
    catch (Exception exception)
    {
      _logger.LogError(exception, nameof(LoggingService)+ "." + nameof(ProcessWarning));
    }

  }
}
