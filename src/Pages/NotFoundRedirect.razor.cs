/*
 * On initialization, logs its own name at Information level and sends the browser to the path held
 * by the injected AppDescriptor, with anonymous access allowed.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Pages;

/// <summary>
/// Redirects to the app's main landing page.
/// </summary>
[AllowAnonymous]
public class NotFoundRedirect : ComponentBase
{
    [Inject] private NavigationManager    Navigation { get; set; } = null!;
    [Inject] private ILoggingService      Logger     { get; set; } = null!;
    [Inject] private AppDescriptor        Descriptor { get; set; } = null!;

    protected override void OnInitialized()
    {
        Logger.Process("INITIALIZING_ {0}", nameof(NotFoundRedirect), LogLevel.Information);

        // forceLoad false keeps routing inside the app without a page reload, and replace false
        // adds a history entry.
        Navigation.NavigateTo(Descriptor.MainPath, false, false);
    }
}
