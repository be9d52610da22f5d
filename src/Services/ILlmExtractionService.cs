using System.Threading;
using System.Threading.Tasks;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Thin orchestrator between the UI and the extraction service.
/// </summary>
public interface ILlmExtractionService
{
    /// <summary>
    /// Sends user text together with the name of the target form and returns the extraction result.
    /// </summary>
    Task<WebResult> Extract(string text, string targetForm, CancellationToken ct = default);
}
