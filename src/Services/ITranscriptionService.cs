using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Sends recorded audio to the server and returns the transcription.
/// </summary>
public interface ITranscriptionService
{
    /// <summary>
    /// Uploads 16 kHz WAV bytes with the language hint; the result carries a TranscriptionResult.
    /// </summary>
    Task<WebResult> Transcribe(byte[] wavBytes, string language, CancellationToken ct = default);
}
