/*
 * Supplies access tokens to the Blazor WebAssembly authentication pipeline by reading a token kept
 * in local storage, without contacting an identity provider. Both overloads read the token stored
 * under "Tkn". They report RequiresRedirect when that token is missing or past its expiry, and
 * Success otherwise.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Services;

public class AccessTokenProvider : IAccessTokenProvider
{
    private IUpdatedStorage<DefaultDbDexieStorage> _updatedStorage;
    /// <summary>
    /// Holds the token from the most recent read; each request overwrites it.
    /// </summary>
    private AccessToken? accessToken;
    public AccessTokenProvider(IUpdatedStorage<DefaultDbDexieStorage> updatedStorage)
    {
        _updatedStorage = updatedStorage;
    }

    public ValueTask<AccessTokenResult> RequestAccessToken()
    {
        accessToken = _updatedStorage.GetLocalSync<AccessToken>("Tkn");
        // Assumes ClientConfiguration is already in local storage. If it is missing, it is null and
        // this throws.
        ClientConfiguration clientConfiguration = _updatedStorage.GetLocalSync<ClientConfiguration>("ClientConfiguration")!;
        // The redirect URL returned is the configured frontend base address after passing through
        // Uri.
        return ValueTask.FromResult(new AccessTokenResult(accessToken is null || DateTimeOffset.UtcNow > accessToken.Expires? AccessTokenResultStatus.RequiresRedirect : AccessTokenResultStatus.Success, accessToken, new Uri(clientConfiguration.FrontendBaseAddress).ToString(), null));
    }

    public async ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options)
    {
        // The request options are not used; this overload gives the same result as the
        // parameterless one.
        return await RequestAccessToken();
    }
}
