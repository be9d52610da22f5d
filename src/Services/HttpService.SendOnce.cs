using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Services;

public partial class HttpService
{
  /// <summary>
  /// One attempt. The bearer token is attached by auth level; a Required call without a valid token
  /// gets 401 without reaching the network. Cancellation and transport failures come back as the
  /// ready-made responses, the latter marked so that Send retries them.
  /// </summary>
  private async Task<HttpResponseMessage> SendOnce(HttpMethod method, string address, Func<HttpContent?> content,
    AuthLevel authLevel, HttpCompletionOption completionOption, string caller, CancellationToken cancellationToken)
  {
    try
    {
      var request = new HttpRequestMessage(method, address);
      if (authLevel != AuthLevel.None)
      {
        var tokenResult = await _authService.GetToken(cancellationToken);
        if (tokenResult.TryGetToken(out var token))
          request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Value);
        else if (authLevel == AuthLevel.Required)
          return SUtility.DefaultUnauthorized();
      }
      request.Content = content();
      return await _client.SendAsync(request, completionOption, cancellationToken);
    }
    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
    {
      return SUtility.DefaultTaskCancelled();
    }
    catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
    {
      _logger.Process($"{method} {address}: {ex.Message}", caller, LogLevel.Warning);
      var response = SUtility.DefaultConnectionFailed();
      response.Headers.Add(TransportFailureHeader, "true");
      return response;
    }
  }
}
