/*
 * Wraps a named HttpClient so every request goes through one Send path. Each public verb method
 * only picks the HTTP method, how authentication is applied, the completion option and how the
 * body is built. Send fills in the culture segment and query string. It then sends once or, when
 * retry is requested, keeps resending on gateway errors or transport failures with growing delays.
 * Retrying stops at a non-transient response or on cancellation.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Services;

public partial class HttpService : IHttpService
{
  private IAuthStateService _authService;
  private ILoggingService _logger;
  private AppStatusService _statusService;
  /// <summary>
  /// Name of the HttpClient registration fetched from the factory in the constructor.
  /// </summary>
  private const string DefaultHttpClient = "default";
  private readonly HttpClient _client;
  /// <summary>
  /// Header checked by IsTransient; its mere presence makes a response retryable.
  /// </summary>
  private const string TransportFailureHeader = "X-Landeza-Transport-Failure";

  public HttpService(
    IHttpClientFactory httpClientFactory,
    IAuthStateService authService,
    ILoggingService logger,
    AppStatusService statusService)
  {
    _authService = authService;
    _logger = logger;
    _statusService = statusService;
    _client = httpClientFactory.CreateClient(DefaultHttpClient);
  }

  /// <summary>
  /// Two-letter ISO language of the current culture, e.g. "fr" for fr-FR. It is read on every
  /// request, so a culture change takes effect on the next call.
  /// </summary>
  private static string Culture => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

  public Task<HttpResponseMessage> Get(string uri, object? payload = null, string[]? queryParams = null,
    bool retryOnError = false, CancellationToken cancellationToken = default)
    => Send(HttpMethod.Get, uri, queryParams, () => JsonBody(payload), AuthLevel.Required,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(Get), cancellationToken);

  public Task<HttpResponseMessage> GetAnon(string uri, object? payload = null, string[]? queryParams = null,
    bool retryOnError=false,CancellationToken cancellationToken = default)
    => Send(HttpMethod.Get, uri, queryParams, () => JsonBody(payload), AuthLevel.IfAvailable,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(GetAnon), cancellationToken);

  public Task<HttpResponseMessage> GetTotallyAnon(string uri, object? payload = null, string[]? queryParams = null,
    HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, bool retryOnError=false,CancellationToken cancellationToken = default)
    => Send(HttpMethod.Get, uri, queryParams, () => JsonBody(payload), AuthLevel.None,
        completionOption, retryOnError, nameof(GetTotallyAnon), cancellationToken);

  /// <summary>
  /// Unlike the GET and DELETE helpers, the POST helpers call Json directly, so a null payload is
  /// sent as a JSON null body.
  /// </summary>
  public Task<HttpResponseMessage> Post(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default)
    => Send(HttpMethod.Post, uri, null, () => Json(payload), AuthLevel.Required,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(Post), cancellationToken);

  public Task<HttpResponseMessage> PostAnon(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default)
    => Send(HttpMethod.Post, uri, null, () => Json(payload), AuthLevel.IfAvailable,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(PostAnon), cancellationToken);

  public Task<HttpResponseMessage> PostTotallyAnon(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default)
    => Send(HttpMethod.Post, uri, null, () => Json(payload), AuthLevel.None,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(PostTotallyAnon), cancellationToken);

  /// <summary>
  /// Multipart calls never retry, and their factory returns the same content instance each time.
  /// </summary>
  public Task<HttpResponseMessage> PostMultipart(string uri, MultipartFormDataContent content,
    CancellationToken cancellationToken = default)
    => Send(HttpMethod.Post, uri, null, () => content, AuthLevel.Required,
        HttpCompletionOption.ResponseContentRead, false, nameof(PostMultipart), cancellationToken);

  public Task<HttpResponseMessage> PostMultipartTotallyAnon(string uri, MultipartFormDataContent content,
    CancellationToken cancellationToken = default)
    => Send(HttpMethod.Post, uri, null, () => content, AuthLevel.None,
        HttpCompletionOption.ResponseContentRead, false, nameof(PostMultipartTotallyAnon), cancellationToken);

  public Task<HttpResponseMessage> Delete(string uri, string[]? queryParams = null, object? payload = null, bool retryOnError = false,
    CancellationToken cancellationToken = default)
    => Send(HttpMethod.Delete, uri, queryParams, () => JsonBody(payload), AuthLevel.Required,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(Delete), cancellationToken);

  public Task<HttpResponseMessage> DeleteTotallyAnon(string uri, string[]? queryParams = null, object? payload = null,bool retryOnError=false,
    CancellationToken cancellationToken = default)
    => Send(HttpMethod.Delete, uri, queryParams, () => JsonBody(payload), AuthLevel.None,
        HttpCompletionOption.ResponseContentRead, retryOnError, nameof(DeleteTotallyAnon), cancellationToken);

  // A null payload is omitted rather than sent as a JSON "null" literal.
  private static HttpContent? JsonBody(object? payload) => payload is null ? null : Json(payload);

  /// <summary>
  /// Serializes by the payload's runtime type so derived-class properties are included; a null
  /// payload is typed as object.
  /// </summary>
  private static HttpContent Json(object? payload) => JsonContent.Create(payload, payload?.GetType() ?? typeof(object), options: LandezaJson.Web);

  /// <summary>
  /// Backoff schedule indexed by attempt; past the seventh entry the last one repeats, so waits
  /// settle at 60 seconds.
  /// </summary>
  private static readonly TimeSpan[] RetryDelays =
  [
    TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(4), TimeSpan.FromSeconds(8),
    TimeSpan.FromSeconds(16), TimeSpan.FromSeconds(29), TimeSpan.FromSeconds(60)
  ];

  private static string Address(string uri, string[]? queryParams)
  {
    // With culture "de", "/{culture}/PubApi/Data/Logs" and ["maxNumber=50"] this gives
    // "/de/PubApi/Data/Logs?maxNumber=50". Parameters are joined as given, with no escaping.
    var address = uri.Replace("{culture}", Culture);
    return queryParams is null ? address : $"{address}?{string.Join('&', queryParams)}";
  }

  /// <summary>
  /// The body is passed as a factory so a body can be created for each send attempt rather than
  /// shared between them.
  /// </summary>
  private async Task<HttpResponseMessage> Send(HttpMethod method, string uri, string[]? queryParams,
    Func<HttpContent?> content, AuthLevel authLevel, HttpCompletionOption completionOption,
    bool retryOnError, string caller, CancellationToken cancellationToken)
  {
    var address = Address(uri, queryParams);

    if (!retryOnError)
      return await SendOnce(method, address, content, authLevel, completionOption, caller, cancellationToken);

    // No attempt cap: the loop ends only on a non-transient response or cancellation.
    for (int attempt = 0; ; attempt++)
    {
      var response = await SendOnce(method, address, content, authLevel, completionOption, caller, cancellationToken);

      // When cancellation arrives after a response, that last response is returned as is, even if
      // transient.
      if (!IsTransient(response) || cancellationToken.IsCancellationRequested)
        return response;

      // Attempt 0 waits 1 s and attempt 3 waits 8 s; attempt 9 uses index Math.Min(9, 6) = 6 and
      // waits 60 s.
      var delay = RetryDelays[Math.Min(attempt, RetryDelays.Length - 1)];
      try
      {
        await Task.Delay(delay, cancellationToken);
      }
      catch (OperationCanceledException)
      {
        // Cancellation during the wait ends the loop with SUtility's default cancelled result
        // instead of propagating the exception.
        return SUtility.DefaultTaskCancelled();
      }
    }
  }

  /// <summary>
  /// A failed response is worth retrying only on 502/503/504 or when it carries
  /// the transport-failure marker. Other failures are returned to the caller.
  /// </summary>
  private static bool IsTransient(HttpResponseMessage response)
    =>    response.StatusCode is HttpStatusCode.BadGateway or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout
       || response.Headers.Contains(TransportFailureHeader);

  /// <summary>
  /// Required is used by Get, Post, PostMultipart and Delete; IfAvailable by GetAnon and PostAnon;
  /// None by the TotallyAnon variants.
  /// </summary>
  private enum AuthLevel
  {
    Required,
    IfAvailable,
    None
  }
}
