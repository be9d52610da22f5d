/*
 * Logging entry points: asynchronous ProcessError for an exception or a message, asynchronous
 * ProcessWarning, and synchronous Process with a LogLevel defaulting to Information.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public interface ILoggingService
{
    ValueTask ProcessError(Exception ex, string where, CancellationToken ct = default);
    ValueTask ProcessError(string message, string where, CancellationToken ct = default);
    ValueTask ProcessWarning(string message, string where, CancellationToken ct = default);

    void Process(string message, string? where = null, LogLevel level = LogLevel.Information);

}
