/*
 * Exposes token retrieval through an interface by passing each call and its cancellation token
 * straight to the token authentication state provider.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Landeza.Client.SharedComponents.Services;

public class AuthStateService : IAuthStateService
{
    private TokenAuthenticationStateProvider _authStateProvider;
    public AuthStateService(TokenAuthenticationStateProvider authStateProvider)
    {
        _authStateProvider = authStateProvider;
    }
    public async ValueTask<AccessTokenResult> GetToken(CancellationToken ct = default)
    {
        return await _authStateProvider.GetToken(ct);
    }
}
