/*
 * Supplies Blazor's authentication state from an access token stored locally under "Tkn". SetToken
 * turns a JwtUser into an AccessToken whose granted scopes encode claims as "type=value" strings,
 * stores it and raises a state change. ComputeAuthenticationState gets the token from the access
 * token provider, falling back to storage. It clears stored data once the token has expired, and
 * otherwise splits each scope into a claim. GetAuthenticationStateAsync caches the computed state
 * until the token expires. SetToken and NotifyLogout clear that cache before notifying, and errors
 * are logged and answered with the anonymous state.
 */
using System.Diagnostics;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Services;

public class TokenAuthenticationStateProvider : AuthenticationStateProvider
{
    private readonly ILoggingService _logger;
    private readonly IUpdatedStorage<DefaultDbDexieStorage> _updatedStorage;
    private readonly IAccessTokenProvider _accessTokenProvider;

    private JwtUser? User { get; set; } = null;

    // Cache AuthenticationState and expiration time
    private Task<AuthenticationState>? _cachedAuthState = null;
    /// <summary>
    /// MinValue makes a fresh or cleared cache count as expired.
    /// </summary>
    private DateTimeOffset _cachedAuthStateExpiration = DateTimeOffset.MinValue;

    /// <summary>
    /// A shared principal with no identity, used for logout, for a missing or expired token and
    /// whenever computing the state fails.
    /// </summary>
    private static AuthenticationState _anonymous = new(new ClaimsPrincipal());

    public TokenAuthenticationStateProvider(ILoggingService logger,
                                            IUpdatedStorage<DefaultDbDexieStorage> updatedStorage,
                                            IAccessTokenProvider accessTokenProvider)
    {
        _logger = logger;
        _updatedStorage = updatedStorage;
        _accessTokenProvider = accessTokenProvider;
    }

    /// <summary>
    /// Expiration is read as Unix milliseconds, not seconds. Each policy becomes a scope
    /// "&lt;policy&gt;=true", and Distinct drops duplicate scopes. Failures are logged and not
    /// rethrown, so the caller gets no sign that the token wasn't stored.
    /// </summary>
    public async ValueTask SetToken(JwtUser user, CancellationToken ct = default)
    {
        try
        {
            var accessToken = new AccessToken()
                              {
                                  Expires = DateTimeOffset.FromUnixTimeMilliseconds(user.Expiration),
                                  Value = user.Token,
                                  GrantedScopes = new[]
                                                  {
                                                      "http://schemas.microsoft.com/ws/2008/06/identity/claims/userdata=" + user.UserId,
                                                      "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name=" + user.Username
                                                  }
                              };

            accessToken.GrantedScopes = accessToken.GrantedScopes.Concat(user.Policies.Select(p => p + "=" + true.ToString().ToLower()))
                                                   .Distinct().ToArray();

            await _updatedStorage.SetLocal("Tkn", accessToken, ct);
            // The cache is cleared before notifying, so a later GetAuthenticationStateAsync
            // recomputes from the new token instead of returning the old state.
            InvalidateCache();
            NotifyAuthenticationStateChanged(ComputeAuthenticationState(ct));
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, nameof(SetToken), ct);
        }
    }

    public async ValueTask<AccessTokenResult> GetToken(CancellationToken ct = default)
    {
        return await _accessTokenProvider.RequestAccessToken();
    }

    /// <summary>
    /// Counts the user as authenticated only while the provider grants a token whose expiry is
    /// still in the future. The cached state is not consulted.
    /// </summary>
    public async ValueTask<bool> IsAuthenticatedAsync(CancellationToken ct = default)
    {
        return (await _accessTokenProvider.RequestAccessToken()).TryGetToken(out AccessToken? result)
            && result.Expires > DateTimeOffset.UtcNow;
    }

    public async Task NotifyLogout(CancellationToken ct = default)
    {
        try
        {
            InvalidateCache();
            // Listeners get the anonymous state directly. The stored token is left in place, so a
            // later GetAuthenticationStateAsync recomputes from whatever token is still available.
            NotifyAuthenticationStateChanged(Task.FromResult(_anonymous));
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, $"{nameof(NotifyLogout)}:{GetCallerInfo()}", ct);
        }
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        try
        {
            if (IsCacheValid())
            {
                // The cached task always comes from Task.FromResult, so awaiting it completes at
                // once.
                return await _cachedAuthState!;
            }

            AuthenticationState state = await ComputeAuthenticationState();

            // Only this path fills the cache. Its lifetime comes from the expiry that
            // ComputeAuthenticationState recorded.
            _cachedAuthState = Task.FromResult(state);

            return state;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, nameof(GetAuthenticationStateAsync));
            return _anonymous;
        }
    }

    /// <summary>
    /// Walks the current stack and returns "Namespace.Type.Method" of the first frame outside this
    /// class. It returns "Unknown" when no such frame exists or the walk throws, and this name tags
    /// logout errors.
    /// </summary>
    private string GetCallerInfo()
    {
        try
        {
            var stackTrace = new StackTrace();
            var frames = stackTrace.GetFrames();

            // Skip the current method and get the actual caller
            var callerFrame = frames.Skip(1)
                                    .FirstOrDefault(f => f.GetMethod()!.DeclaringType != GetType());

            if (callerFrame != null)
            {
                var method = callerFrame.GetMethod();
                return $"{method!.DeclaringType?.FullName}.{method.Name}";
            }
        }
        catch (Exception ex)
        {
            _logger.ProcessWarning(ex.ToString(), "Error getting caller info");
        }

        return "Unknown";
    }

    private async Task<AuthenticationState> ComputeAuthenticationState(CancellationToken ct = default)
    {
        try
        {
            // The provider reports an expired token as not granted, so the stored one is read to
            // tell it from no token.
            AccessToken? result = (await GetToken(ct)).TryGetToken(out AccessToken? granted)
                ? granted : _updatedStorage.GetLocalSync<AccessToken>("Tkn");
            if (result is null)
            {
                return _anonymous;
            }

            // A token whose expiry equals now already counts as expired. Both the token and the
            // stored JwtUser auth data are cleared, so storage holds neither afterward.
            if (result.Expires <= DateTimeOffset.UtcNow)
            {
                await _updatedStorage.SetLocal<AccessToken?>("Tkn", null, ct);
                await _updatedStorage.SetLocal<JwtUser?>(Models.Enums.LocalStores.AuthData, null, ct);
                return _anonymous;
            }

            // Each scope is split on '='. The first piece becomes the claim type and the last the
            // value, so "name=alice" yields type "name" and value "alice", while a scope with two
            // '=' drops its middle piece. The non-empty authentication type "jwt" is what marks
            // the identity as authenticated.
            var state = new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(
                                                    result.GrantedScopes.Select(gs => new Claim(gs.Split('=', StringSplitOptions.None).First(),
                                                                                                gs.Split('=', StringSplitOptions.None).Last()))
                                                          .ToArray(), "jwt")));

            // Cache the result until the token expires
            _cachedAuthStateExpiration = result.Expires;

            return state;
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, nameof(ComputeAuthenticationState), ct);
            return _anonymous;
        }
    }

    /// <summary>
    /// Valid only when a state is stored and now is strictly before the recorded expiry.
    /// </summary>
    private bool IsCacheValid()
    {
        // Check if the cache has expired
        return _cachedAuthState != null && DateTimeOffset.UtcNow < _cachedAuthStateExpiration;
    }

    private void InvalidateCache()
    {
        // Invalidate the cache forcefully
        _cachedAuthState = null;
        _cachedAuthStateExpiration = DateTimeOffset.MinValue;
    }
}
