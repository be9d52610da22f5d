/*
 * Uploads recorded WAV audio and a language code to the server's transcription endpoint as
 * multipart form data and wraps the reply in a WebResult. Empty or null audio is rejected before
 * any request is made. Error bodies are handled as in LlmExtractionService: a JSON object is tried
 * as a server WebResult, and otherwise the raw text or the status code is reported. A success body
 * is parsed as a TranscriptionResult when it looks like JSON; otherwise the whole body is taken as
 * the transcribed text. Exceptions are logged and returned as a generic 400 result.
 */
using System.Net;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public class TranscriptionService : ITranscriptionService
{
    private readonly IHttpService _httpService;
    private readonly ILoggingService _logger;

    public TranscriptionService(IHttpService httpService,
                                ILoggingService logger)
    {
        _httpService = httpService;
        _logger = logger;
    }

    public async Task<WebResult> Transcribe(byte[] wavBytes,
                                            string language,
                                            CancellationToken ct = default)
    {
        var result = new WebResult();

        if (wavBytes is null || wavBytes.Length == 0)
        {
            return result.Invalidate("No audio captured.", (int)HttpStatusCode.BadRequest);
        }

        try
        {
            // Disposing the multipart content at the end of the method also disposes the parts
            // added to it.
            using var content = new MultipartFormDataContent();

            var audioContent = new ByteArrayContent(wavBytes);
            audioContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("audio/wav");
            // The endpoint receives the form fields "audio" and "language" and the file name
            // "recording.wav". A blank or whitespace language is sent as "auto".
            content.Add(audioContent, "audio", "recording.wav");
            content.Add(new StringContent(string.IsNullOrWhiteSpace(language) ? "auto" : language),
                        "language");

            var response = await _httpService.PostMultipart("/{culture}/PubApi/Audio/Transcribe",
                                                            content, ct);

            var json = await response.Content.ReadAsStringAsync(ct);

            if (!response.IsSuccessStatusCode)
            {
                WebResult? error = null;
                if (!string.IsNullOrWhiteSpace(json) && json.TrimStart().StartsWith('{'))
                {
                    try
                    {
                        error = SUtility.Deserialize<WebResult>(json, true);
                    }
                    catch { }
                }

                return error ?? result.Invalidate(string.IsNullOrWhiteSpace(json)
                    ? $"HTTP {(int)response.StatusCode}"
                    : json,
                    (int)response.StatusCode);
            }

            TranscriptionResult? parsed = null;
            // A success body that is not a JSON object, or that fails to parse, does not throw
            // here. For example, a plain-text body "hello" becomes a TranscriptionResult with Text
            // "hello".
            if (!string.IsNullOrWhiteSpace(json) && json.TrimStart().StartsWith('{'))
            {
                try
                {
                    parsed = SUtility.Deserialize<TranscriptionResult>(json, true);
                }
                catch { }
            }

            result.Data = parsed ?? new TranscriptionResult
            {
                Text = json ?? string.Empty
            };

            return result;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, "TranscriptionService.Transcribe", ct);
            return result.Invalidate(
                "Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
}
