/*
 * Sends free text, with an optional target form name, to the server's extraction endpoint and
 * wraps the reply in a WebResult. Blank input is rejected before any request is made. A success
 * body is deserialized into an ExtractionResult. A failure body is read as a server-sent WebResult
 * when it looks like a JSON object; otherwise its raw text, or just the status code, becomes the
 * error. Any exception is logged and reported as a generic 400 result.
 */
using System.Net;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public class LlmExtractionService : ILlmExtractionService
{
    private readonly IHttpService _httpService;
    private readonly ILoggingService _logger;

    public LlmExtractionService(IHttpService httpService, ILoggingService logger)
    {
        _httpService = httpService;
        _logger = logger;
    }

    public async Task<WebResult> Extract(string text, string? targetForm,
                                         CancellationToken ct = default)
    {
        var result = new WebResult();

        if (string.IsNullOrWhiteSpace(text))
        {
            return result.Invalidate("Empty text.", (int)HttpStatusCode.BadRequest);
        }

        try
        {
            var response = await _httpService.Post("/{culture}/PubApi/Llm/Extract",
                new ExtractionRequest
                {
                    Text = text,
                    TargetForm = targetForm
                }, false, ct);

            var content = await response.Content.ReadAsStringAsync(ct);

            if (!response.IsSuccessStatusCode)
            {
                WebResult? error = null;
                // Only a body whose first non-whitespace character is '{' is tried as a WebResult.
                // A parse failure is swallowed so the raw body is used instead. For example, a 502
                // with an empty body gives the message "HTTP 502".
                if (!string.IsNullOrWhiteSpace(content) && content.TrimStart().StartsWith('{'))
                {
                    try
                    {
                        error = SUtility.Deserialize<WebResult>(content, true);
                    }
                    catch { }
                }

                return error ?? result.Invalidate(string.IsNullOrWhiteSpace(content)
                    ? $"HTTP {(int)response.StatusCode}"
                    : content,
                    (int)response.StatusCode);
            }

            // An empty success body leaves Data null. A non-empty body that fails to deserialize
            // throws into the catch below and becomes a 400 result.
            result.Data = string.IsNullOrWhiteSpace(content)
                ? null
                : SUtility.Deserialize<ExtractionResult>(content, true);

            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "LlmExtractionService.Extract", ct);
            return result.Invalidate(
                "Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
}
