using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Source of the access token sent with signed-in requests.
/// </summary>
public interface IAuthStateService
{
    /// <summary>
    /// Returns the bearer token for the current session.
    /// </summary>
    ValueTask<AccessTokenResult> GetToken(CancellationToken ct = default);
}
