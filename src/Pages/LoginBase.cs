/*
 * Anonymous-access page component that sends an already signed-in visitor to the main path and
 * otherwise fills its language list. The list comes from the shared public cache, from the server,
 * or from a built-in English and Italian pair. OnInitializedAsync subscribes to navigation changes
 * and Dispose removes that subscription, so the two must stay paired. On each navigation to one of
 * the account entry paths, the layout's navigation items are reset to the login set and the
 * component re-renders.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;
using Landeza.Shared.Data;

namespace Landeza.Client.SharedComponents.Pages;

[AllowAnonymous]
public class LoginBase : LocalizableComponentBase, IDisposable
{
    [Inject] private ILoggingService Logger { get; set; }
    [Inject] protected NavigationManager Navigation { get; set; }
    [Inject] private DataService DataService { get; set; }
    [Inject] private IAuthenticationService AuthenticationService { get; set; }
    [Inject] private AppDescriptor Descriptor { get; set; }
    [Parameter, SupplyParameterFromQuery] public string returnUrl { get; set; }

    /// <summary>
    /// Starts empty so it is non-null before OnInitializedAsync assigns it.
    /// </summary>
    private List<ViewLanguage> languages = [];

    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", nameof(Login), LogLevel.Information);
        // The layout is switched to the login navigation set before the authentication check, so
        // it is applied even when the method then redirects or throws.
        CascadingState.MainLayout?.Refresh(SuperAppLoginNavigation.Items);
        // Removed again in Dispose; without that removal the NavigationManager keeps a reference
        // to this instance and keeps invoking it after the page is gone.
        Navigation.LocationChanged += OnLocationChanged;
        try
        {
            // Check if user is already authenticated and redirect to main page
            if (await AuthenticationService.IsAuthenticated())
            {
                // forceLoad and replace are both false, giving an in-app navigation that adds a
                // history entry. The return still runs the finally block, so IsLoading is cleared
                // on this path too.
                Navigation.NavigateTo(Descriptor.MainPath, false, false);
                return;
            }

            // The cache is reused only when it holds exactly 24 entries; any other count,
            // including 0, takes the fetch path and overwrites the cache.
            if (CascadingState.PublicCache.Languages.Count > 0 && CascadingState.PublicCache.Languages.Count == 24)
            {
                languages = CascadingState.PublicCache.Languages;
            }
            else
            {
                // Offline, or when the server reports an invalid result, the same two-entry
                // English and Italian list is used.
                if (CascadingState.State.IsOnline)
                {
                    WebResult result = await DataService.GetLanguages();
                    if (result.IsValid == false)
                    {
                        languages =
                        [
                            new ViewLanguage { International2Code = "en", Name = "English" },
                            new ViewLanguage { International2Code = "it", Name = "Italiano" }
                        ];
                    }
                    else
                    {
                        // The as-cast yields null if Data is not a List<ViewLanguage>, and that
                        // value is what gets stored in the cache below.
                        languages = result.Data as List<ViewLanguage>;
                    }
                }
                else
                {
                    languages =
                    [
                        new ViewLanguage { International2Code = "en", Name = "English" },
                        new ViewLanguage { International2Code = "it", Name = "Italiano" }
                    ];
                }

                // This assignment mutates the shared cache object, and the following call hands
                // that same object to the cascading state.
                CascadingState.PublicCache.Languages = languages;
                CascadingState.UpdatePublicCacheNoStateHasChanged(CascadingState.PublicCache);
            }
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, $"{nameof(Login)}.{nameof(OnInitializedAsync)}");
            SUtility.AddException(Snackbar, ex);
        }
        finally
        {
            // Runs on every path: redirect, cache hit, fetch, fallback or exception.
            IsLoading = false;
        }
    }

    private void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        string relativePath = Navigation.ToBaseRelativePath(e.Location);
        // Exact match on the base-relative path, where "" is the app root; a path carrying a query
        // string, such as login?returnUrl=x, does not match.
        if (relativePath is "" or "login" or "signin" or "register" or "signup" or "recover-password")
        {
            CascadingState.MainLayout?.Refresh(SuperAppLoginNavigation.Items);
            // InvokeAsync dispatches the re-render onto the component's synchronization context,
            // since the event may be raised outside it.
            InvokeAsync(StateHasChanged);
        }

    }
    public void Dispose()
    {
        Navigation.LocationChanged -= OnLocationChanged;
        Logger.Process("DISPOSING_ {0}", nameof(Login), LogLevel.Information);
    }
}
