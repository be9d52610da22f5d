/*
 * Code-behind for the general settings page. On init it logs, refreshes the layout's settings
 * navigation from the registered app tabs and clears the loading flag; after the first render it
 * asks the status service to check for a release. Logout calls the data service only while online,
 * and UpdateApp reloads to the release while IsDisabled blocks a second start. Two callbacks store
 * transcription and extraction results and request a render.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Pages.Settings;

public class SettingsGeneralBase : LocalizableComponentBase, IDisposable
{
	/// <summary>
	/// Set only while UpdateApp awaits the reload, so repeated clicks during that time return
	/// early.
	/// </summary>
	protected bool IsDisabled;

	[Inject] private NavigationManager Navigation { get; set; } = default!;
	[Inject] private ILoggingService Logger { get; set; } = default!;
	[Inject] private AppStatusService Status { get; set; } = default!;
	[Inject] private DataService DataService { get; set; } = default!;
	[Inject] protected IAuthenticationService AuthenticationService { get; set; } = default!;
	[Inject] private IEnumerable<IAppSettingsTab> AppTabs { get; set; } = default!;

	protected string? TranscribedText { get; set; }
	protected string? ExtractedJson { get; set; }

	/// <summary>
	/// These callbacks complete synchronously; StateHasChanged makes the stored text visible
	/// without waiting for another event.
	/// </summary>
	protected Task OnTranscribed(string text) { TranscribedText = text; StateHasChanged(); return Task.CompletedTask; }
	protected Task OnExtracted(string json) { ExtractedJson = json; StateHasChanged(); return Task.CompletedTask; }

	protected override void OnInitialized()
	{
		Logger.Process("INITIALIZING_ {0}", nameof(SettingsGeneral), LogLevel.Information);
		CascadingState.MainLayout?.Refresh(SuperAppSettingsNavigation.Build(AppTabs));
		IsLoading = false;
	}

	protected override void OnAfterRender(bool firstRender)
	{
		if (firstRender)
		{
			// Runs once, on the first render only; later renders do not repeat the release check.
			Status.CheckReleaseNow();
		}
	}

	public void Dispose()
	{
		Logger.Process("DISPOSING_ {0}", nameof(SettingsGeneral), LogLevel.Information);
	}

	protected async Task Logout()
	{
		try
		{
			// Offline or a false result from the data service returns without touching the user,
			// so the user stays signed in locally.
			if (!CascadingState.State.IsOnline)
			{
				return;
			}

			if (!await DataService.Logout())
			{
				return;
			}
		}
		catch (Exception ex)
		{
			// An exception is logged and then falls through, so the local user is still cleared
			// below.
			await Logger.ProcessError(ex, nameof(SettingsGeneral) + "." + nameof(Logout));
		}

		// Clearing the user and refreshing the current apps happens after a successful server
		// logout or after an exception.
		CascadingState.User = null;
		CascadingState.RefreshCurrentApps();
	}

	protected async Task UpdateApp() {
		if (IsDisabled || !CascadingState.State.IsOnline) {
			return;
		}

		IsDisabled = true;
		// Both guards above must pass; offline the update is skipped silently.
		await CascadingState.ReloadToRelease();
		IsDisabled = false;
	}

	protected string DemoTargetForm { get; set; } = "InsertDiscussionForm";
}
