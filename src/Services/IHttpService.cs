/*
 * HTTP wrapper offering GET, POST, multipart POST and DELETE in authenticated and anonymous
 * variants. Each method returns the raw HttpResponseMessage, so callers must check the status
 * themselves. Payload, query parameters and retryOnError are optional per call, and every method
 * accepts a CancellationToken.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Landeza.Client.SharedComponents.Services;

public interface IHttpService
{
    Task<HttpResponseMessage> Get(string uri, object? payload = null, string[]? queryParams = null, bool retryOnError = false, CancellationToken cancellationToken = default);
    Task<HttpResponseMessage> GetAnon(string uri, object? payload = null, string[]? queryParams = null, bool retryOnError = false, CancellationToken cancellationToken = default);
    /// <summary>
    /// This is the only method that takes an HttpCompletionOption; ResponseHeadersRead returns as
    /// soon as the headers arrive, leaving the body to be read as a stream.
    /// </summary>
    Task<HttpResponseMessage> GetTotallyAnon(string uri, object? payload = null, string[]? queryParams = null, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead, bool retryOnError = false, CancellationToken cancellationToken = default);

    Task<HttpResponseMessage> Post(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default);
    /// <summary>
    /// Always send and receive anonymously
    /// </summary>
    Task<HttpResponseMessage> PostAnon(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default);
    /// <summary>
    /// Always send anonymously
    /// </summary>
    Task<HttpResponseMessage> PostTotallyAnon(string uri, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// The multipart methods take prebuilt MultipartFormDataContent and have no retryOnError flag.
    /// </summary>
    Task<HttpResponseMessage> PostMultipart(string uri, MultipartFormDataContent content, CancellationToken cancellationToken = default);
    Task<HttpResponseMessage> PostMultipartTotallyAnon(string uri, MultipartFormDataContent content, CancellationToken cancellationToken = default);

    /// <summary>
    /// Delete lists queryParams before payload, the reverse of the Get methods, so positional
    /// arguments must follow this order.
    /// </summary>
    Task<HttpResponseMessage> Delete(string uri, string[]? queryParams = null, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default);
    Task<HttpResponseMessage> DeleteTotallyAnon(string uri, string[]? queryParams = null, object? payload = null, bool retryOnError = false, CancellationToken cancellationToken = default);
}
