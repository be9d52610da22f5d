/*
 * Handles login, sign-up and logout against the backend's public user endpoints and keeps local
 * session state in step. Login and sign-up post the form anonymously and save the returned JWT
 * user under "AuthData". They then hand it to the authentication state provider, clear its
 * secrets, and return it together with theme settings copied from the user's settings. A backend
 * error body is deserialized, logged and returned, and any exception becomes a logged status 400
 * result. Logout calls the backend, can wipe IndexedDB, nulls the stored token, drops cached user
 * data and notifies the provider.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Logging;
using MudBlazor;
using MudBlazor.Extensions;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;
using Landeza.Client.SharedComponents.Models;
using System.Net;
using Landeza.Shared;

using Landeza.Client.SharedComponents.Helpers;

namespace Landeza.Client.SharedComponents.Services;

public class AuthenticationService : IAuthenticationService
{
    private IHttpService _httpService;
    private TokenAuthenticationStateProvider _authStateProvider;
    private ILoggingService _logger;
    private CoalescingStringLocalizer _localizer;
    private IUpdatedStorage<DefaultDbDexieStorage> _updatedStorage;

    public AuthenticationService(IHttpService httpService, TokenAuthenticationStateProvider authStateProvider, ILoggingService logger, CoalescingStringLocalizer localizer, IUpdatedStorage<DefaultDbDexieStorage> updatedStorage)
    {
        _httpService = httpService;
        _authStateProvider = authStateProvider;
        _logger = logger;
        _localizer = localizer;
        _updatedStorage = updatedStorage;
    }


    public async ValueTask<bool> IsAuthenticated(CancellationToken ct = default)
    {
        return await _authStateProvider.IsAuthenticatedAsync(ct);
    }

    public async Task<WebResult> Login(LoginForm loginForm, CancellationToken ct = default)
    {
        try
        {
            var response = await _httpService.PostAnon("/{culture}/PubApi/User/Login"
                , loginForm
                , false
                , ct
            );

            // The body is read before the status check because both the error path and the success
            // path deserialize it.
            string responseContent = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                // On a non-success status the body is read as a WebResult. It is logged in
                // localized form and returned to the caller unchanged.
                var webResult = responseContent.Deserialize<WebResult>(true);
                await _logger.ProcessError(webResult.ToString(_localizer), $"{nameof(AuthenticationService)}.Login", ct);
                return webResult;
            }
            
            JwtUser jwt = responseContent.Deserialize<JwtUser>(true);

            // Order matters here: the state provider receives the user before ClearSecrets runs,
            // and only the cleared object is returned to the caller.
            await _updatedStorage.SetLocal("AuthData", jwt, ct);

            // The theme fields are copied one by one from the user's settings, so the caller gets
            // the theme separately from the user.
            ThemeSettings themeSettings = new();
            themeSettings.DarkThemeIndexColour = jwt.Settings.DarkThemeIndexColour;
            themeSettings.LightThemeIndexColour = jwt.Settings.LightThemeIndexColour;
            themeSettings.PreferSystemTheming = jwt.Settings.PreferSystemTheming;
            themeSettings.ThemeIsDarkMode = jwt.Settings.ThemeIsDarkMode;
            
            
            await _authStateProvider.SetToken(jwt, ct);
            jwt.ClearSecrets();
            
            // Data holds a (JwtUser, ThemeSettings) tuple, and callers must unpack it in that
            // order.
            return new WebResult(){Data = (jwt, themeSettings)};
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, $"{nameof(AuthenticationService)}.{nameof(Login)}", ct);

            // The caught exception travels inside the result, while the message points the user to
            // the logs.
            return new WebResult().Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }

    public async Task<WebResult> SignUp(LoginForm signUpForm, CancellationToken ct = default)
    {
        try
        {
            var response = await _httpService.PostAnon("/{culture}/PubApi/User/SignUp"
                , signUpForm
                , false
                , ct
            );

            string responseContent = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                var webResult = responseContent.Deserialize<WebResult>(true);
                await _logger.ProcessError(webResult.ToString(_localizer), $"{nameof(AuthenticationService)}.{nameof(SignUp)}", ct);
                return webResult;
            }

            // A 204 success carries no user. The method therefore returns a valid result with that
            // status before it tries to deserialize an empty body.
            if(response.StatusCode == HttpStatusCode.NoContent)
                return new WebResult(){StatusCode = (int)HttpStatusCode.NoContent}; 
            
            JwtUser jwt = responseContent.Deserialize<JwtUser>(true);

            await _updatedStorage.SetLocal("AuthData", jwt, ct);

            ThemeSettings themeSettings = new();
            themeSettings.DarkThemeIndexColour = jwt.Settings.DarkThemeIndexColour;
            themeSettings.LightThemeIndexColour = jwt.Settings.LightThemeIndexColour;
            themeSettings.PreferSystemTheming = jwt.Settings.PreferSystemTheming;
            themeSettings.ThemeIsDarkMode = jwt.Settings.ThemeIsDarkMode;
            
            
            await _authStateProvider.SetToken(jwt, ct);
            jwt.ClearSecrets();
            
            return new WebResult(){Data = (jwt, themeSettings)};
        }
        catch (Exception ex)
        {
            await _logger.ProcessError(ex, $"{nameof(AuthenticationService)}.{nameof(SignUp)}", ct);

            return new WebResult().Invalidate("Something went wrong. The details are in the logs under Settings.", (int)HttpStatusCode.BadRequest, ex);
        }
    }
    
    /// <summary>
    /// Process logout - logs out on the Backend, removes the local session data
    /// and notifies the authentication state provider, else there'll be no visual update.
    /// </summary>
    /// <param name="deleteDb">Set to false to keep the IndexedDb data</param>
    public async Task Logout(bool deleteDb = true, CancellationToken ct = default)
    {
        try
        {
            // The logout response is never inspected. Local cleanup goes ahead whatever the
            // backend answers, as long as the request itself does not throw.
            var response = await _httpService.GetAnon("/{culture}/PubApi/User/Logout"
                ,null
                ,null
                ,false
                ,ct
            );

            _logger.Process("INNER LOGGING OUT", $"{nameof(AuthenticationService)}.{nameof(Logout)}", LogLevel.Information);

            if (deleteDb)
            {
                // Passing false keeps the client logs, following the includeClientLogs parameter
                // of RemoveAllFromIndexedDb.
                await _updatedStorage.RemoveAllFromIndexedDb(false, ct);
            }

            // Storing null under "Tkn" makes AccessTokenProvider report RequiresRedirect on its
            // next request.
            await _updatedStorage.SetLocal<AccessToken>("Tkn", null, ct);

            // Passing "AuthData" and "PrivateCacheData" also deletes those keys from local
            // storage, as RemoveFromMemoryCache does for them. The other names are only evicted
            // from memory.
            _updatedStorage.RemoveFromMemoryCache("UserStatsCacheOnly", "UserGroups", "ServerLogs", "AuthData", "PrivateCacheData");
            
            // Notification comes last, so listeners see storage that is already cleared.
            await _authStateProvider.NotifyLogout(ct);
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown. A step that throws skips every cleanup step
            // after it.
            await _logger.ProcessError(ex, $"{nameof(AuthenticationService)}.{nameof(Logout)}", ct);
        }
    }
}
