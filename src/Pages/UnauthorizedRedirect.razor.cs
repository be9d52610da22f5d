/*
 * Sends any visitor who reaches this component to the login page. AllowAnonymous lets
 * unauthenticated users render it, and OnInitialized logs an information entry before navigating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Landeza.Client.SharedComponents.Services;

namespace Landeza.Client.SharedComponents.Pages;

[AllowAnonymous]
public class UnauthorizedRedirect : ComponentBase {
    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private ILoggingService Logger { get; set; } = default!;

    protected override void OnInitialized() {
        Logger.Process("INITIALIZING_ {0}", nameof(UnauthorizedRedirect), LogLevel.Information);

        // Passing false keeps this a client-side navigation rather than a full page reload.
        Navigation.NavigateTo("/login", false);
    }
}
