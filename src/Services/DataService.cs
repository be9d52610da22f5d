/*
 * Client-side gateway to the server's data endpoints, reached through the injected HTTP service.
 * It pings the server, loads languages, logs, a full data dump and the app configuration, and
 * deletes old logs. Most calls catch exceptions, log them and return a neutral value instead:
 * false, an empty list or array, an invalid WebResult, or the offline configuration. Logout runs
 * every registered logout hook before the authentication service's own logout.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Shared;
using Landeza.Shared.Data;

namespace Landeza.Client.SharedComponents.Services;

public class DataService
{
  private IHttpService _httpService;
  private ILoggingService _logger;
  private CoalescingStringLocalizer _localizer;
  private IServiceProvider _serviceProvider;
  private IAuthenticationService _authenticationService;
  private ISnackbar _snackbar;
  /// <summary>
  /// Supplies both the key used to build the configuration path and the offline default
  /// configuration.
  /// </summary>
  private AppDescriptor _currentApp;

  public DataService(
    IHttpService httpService, 
    ILoggingService logger, 
    CoalescingStringLocalizer localizer, 
    IServiceProvider serviceProvider, 
    IAuthenticationService authenticationService,
    ISnackbar snackbar,
    AppDescriptor descriptor
    )
  {
    _httpService = httpService;
    _logger = logger;
    _localizer = localizer;
    _serviceProvider = serviceProvider;
    _authenticationService = authenticationService;
    _snackbar = snackbar;
    _currentApp = descriptor;
  }

  [CascadingParameter]
  private CascadingState CascadingState { get; set; }

  /// <summary>
  /// Turns an error response into a WebResult by parsing the body as one. A 401 first triggers a
  /// session-expired logout through the cascading state, and a 403 shows a warning snackbar with
  /// the server's error message or "N/A". When parsing yields null, a fresh invalid result with a
  /// localized message is returned.
  /// </summary>
  private async Task<WebResult> HandleFailure(HttpResponseMessage response, CancellationToken ct = default)
  {
    var content = await response.Content.ReadAsStringAsync(ct);
    var result = SUtility.Deserialize<WebResult>(content, true);
    if (response.StatusCode is HttpStatusCode.Unauthorized)
    {
      await CascadingState.Logout(_localizer["You're about to logout because your session is expired."]);
    }

    if (response.StatusCode is HttpStatusCode.Forbidden)
    {
      SUtility.AddWarning(_snackbar, _localizer["You can't access this feature or data, forbidden: {0}.", result?.ErrorMessage ?? "N/A"]);
    }

    return result ?? new WebResult().Invalidate(_localizer["Error not found."]);
  }

  public async Task<bool> Logout(bool deleteDb = true, CancellationToken ct = default)
  {
    try
    {
      _logger.Process("EXTERNAL LOGGING OUT", nameof(DataService) + "." + nameof(Logout));
      // Hooks run one after another in resolution order; if any throws, later hooks and the
      // authentication logout are skipped and false is returned.
      var logoutServices = _serviceProvider.GetServices<ILogoutService>();
      foreach (var service in logoutServices)
      {
        await service.Logout(ct);
      }
      await _authenticationService.Logout(deleteDb, ct);
      return true;
    }
    catch (Exception e)
    {
      await _logger.ProcessError(e, nameof(Logout), ct);
      return false;
    }
  }

  public async ValueTask<bool> Ping(CancellationToken ct = default)
  {
    try
    {
      // Assess connexion quality
      using var quickCancellation = new CancellationTokenSource(1000);
      // The one-second token comes from its own source, so a slow server reads as unreachable.
      // ResponseHeadersRead lets the call finish once headers arrive, without downloading the
      // body. A timeout or any other exception yields false.
      var response = await _httpService.GetTotallyAnon("/{culture}/PubApi/Data/Ping", completionOption: HttpCompletionOption.ResponseHeadersRead, cancellationToken: quickCancellation.Token);
      return response.IsSuccessStatusCode;
    }
    catch
    {
      return false;
    }
  }

  public async Task<WebResult> GetLanguages(CancellationToken ct = default)
  {
    var result = new WebResult();
    try
    {
      var response = await _httpService.GetTotallyAnon("/{culture}/PubApi/Data/Languages", cancellationToken: ct);

      // On failure the server's error body, once logged, becomes the returned result, so callers
      // see the server's own message.
      if (!response.IsSuccessStatusCode)
      {
        var msg = await response.Content.ReadAsStringAsync(ct);
        result = SUtility.Deserialize<WebResult>(msg, true);
        await _logger.ProcessError(result.ToString(_localizer), "DataService.GetLanguages", ct);
        return result;
      }

      result.Data = SUtility.Deserialize<List<ViewLanguage>>(await response.Content.ReadAsStringAsync(ct), true);
      return result;
    }
    catch (Exception ex)
    {
      await _logger.ProcessError(ex, "DataService.GetLanguages", ct);
      return result.Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
    }
  }

  public async Task<IList<ViewLog>> GetLogs(int maxNumber, CancellationToken ct = default)
  {
    try
    {
      // With culture "en" and maxNumber 50 the request goes to /en/PubApi/Data/Logs?maxNumber=50.
      // A non-success status returns an empty list without logging; only exceptions are logged.
      var response = await _httpService.Get("/{culture}/PubApi/Data/Logs", cancellationToken: ct,
        queryParams: [$"maxNumber={maxNumber}"]);
      if (!response.IsSuccessStatusCode)
        return [];
      return SUtility.Deserialize<IList<ViewLog>>(await response.Content.ReadAsStringAsync(ct), true);
    }
    catch (Exception ex)
    {
      await _logger.ProcessError(ex, "DataService.GetLogs", ct);
      return [];
    }
  }

  public async Task<byte[]> GetData(CancellationToken ct = default)
  {
    try
    {
      var response = await _httpService.Get("/{culture}/PubApi/Data/AllData", cancellationToken: ct);
      // An empty array stands for both failure and an empty body, so callers cannot tell them
      // apart from the result alone.
      if (!response.IsSuccessStatusCode)
        return [];
      return await response.Content.ReadAsByteArrayAsync(ct);
    }
    catch (Exception ex)
    {
      await _logger.ProcessError(ex, "DataService.GetData", ct);
      return [];
    }
  }

  public async Task<ClientConfiguration> GetClientConfiguration(CancellationToken ct = default)
  {
    try
    {
      var response = await _httpService.Get(ApiPaths.Data.GET_M_Configuration(_currentApp.Key), cancellationToken: ct);
      if (!response.IsSuccessStatusCode)
      {
        return OfflineConfiguration();
      }

      var synced = await response.Content.ReadFromJsonAsync<ClientConfiguration>(Landeza.Shared.Json.LandezaJson.Web, ct);
      // Marked as synced so callers can tell a server copy from the offline defaults.
      synced!.IsOnlineSynced = true;
      return synced;
    }
    catch (Exception ex)
    {
      await _logger.ProcessError(ex, "DataService.GetClientConfiguration", ct);
      return OfflineConfiguration();
    }
  }

  /// <summary>
  /// Fallback for any failed configuration fetch: the app's defaults, flagged as not synced with
  /// the server.
  /// </summary>
  private ClientConfiguration OfflineConfiguration()
  {
    var defaults = _currentApp.DefaultConfiguration();
    defaults.IsOnlineSynced = false;
    return defaults;
  }

  public async Task DeleteOlderLogsThan(Landeza.Shared.LogsModels.LogsFilter logsFilter, CancellationToken ct = default)
  {
    try
    {
      // The filter travels as the DELETE request's JSON body; the caller gets nothing back either
      // way, and only thrown exceptions are logged.
      await _httpService.Delete("/{culture}/PubApi/Data/Logs", payload: logsFilter, cancellationToken: ct);
    }
    catch (Exception ex)
    {
      await _logger.ProcessError(ex, "DataService.DeleteOlderLogsThan", ct);
    }
  }
}
