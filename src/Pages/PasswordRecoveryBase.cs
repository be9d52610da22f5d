/*
 * Lets a user set a new password with a recovery code passed in the rc parameter. The code is
 * checked with the server first, either right away or once the app is back online, and only a
 * valid code enables the form. After a successful change the form is disabled again and a
 * 7.5-second timer sends the user to the login page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Pages;

[AllowAnonymous]
public class PasswordRecoveryBase : LocalizableComponentBase, IDisposable
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private AppDescriptor Descriptor { get; set; } = default!;
    [Inject] private UserService UserService { get; set; } = default!;
    [Inject] private ILoggingService Logger { get; set; } = default!;
    [Parameter] public string? rc { get; set; }
    protected NewPasswordForm NewPasswordForm = new NewPasswordForm();
    protected bool FormIsDisabled = true;
    protected string? ErrorMessage;
    protected string? SuccessMessage;
    /// <summary>
    /// Interval in milliseconds; the timer starts only after a successful password change.
    /// </summary>
    private System.Timers.Timer RedirectTimer = new System.Timers.Timer(7500);

    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", "PasswordRecovery");

        // Outside development, a code whose length is not 127 sends the user to login; a null code
        // passes this check.
        if(!Descriptor.IsDevelopment && (rc is not null && rc.Length != 127))
        {
            Navigation.NavigateTo("login");
            IsLoading = false;
            return;
        }

        if(CascadingState.State.IsOffline)
        {
            // While offline, the page shows at once and the code check waits until the connection
            // returns.
            WhenOnline(CheckRecoveryCode);
            StartOnlinePolling();
            IsLoading = false;
            return;
        }

        await CheckRecoveryCode();
        IsLoading = false;
    }

    private async Task CheckRecoveryCode()
    {
        var result = await UserService.IsValidRecoveryCode(rc!);

        if (result.IsInvalid)
        {
            ErrorMessage = result.ToString(Localizer);
            return;
        }

        NewPasswordForm.RecoveryCode = rc;
        FormIsDisabled = false;
        // The redirect handler is attached only for a valid code, so the timer can navigate only
        // after the code has been accepted.
        RedirectTimer.Elapsed += (_, _) => { Navigation.NavigateTo("login"); };
    }

    public void Dispose()
    {
        Logger.Process("DISPOSING_ {0}", "PasswordRecovery");
        // Disposing the timer stops any pending redirect when the page is left.
        RedirectTimer?.Dispose();
    }

    protected async Task ChangePassword()
    {
        var result = await UserService.ChangePassword(NewPasswordForm);

        if (!result.IsValid)
        {
            ErrorMessage = result.ToString(Localizer);
            StateHasChanged();
            return;
        }

        SuccessMessage = Localizer["Password updated with success. You will be redirected to login soon."];
        FormIsDisabled = true;
        StateHasChanged();
        RedirectTimer.Start();
    }
}
