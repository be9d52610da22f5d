/*
 * Code-behind for the client log viewer. It reads every ClientLogs record from the "ClientsLogs"
 * store of the Dexie-backed storage into MainLogs, once on init and again on RefreshLogs. A failed
 * initial load is logged and shown in a snackbar, and MainLogs keeps its previous value. The
 * settings navigation is rebuilt from the registered app tabs before the load.
 */
using Microsoft.AspNetCore.Components;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.LogsModels;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Microsoft.Extensions.Logging;
using MudBlazor;

namespace Landeza.Client.SharedComponents.Pages.Settings;

public class SettingsLogsBase : LocalizableComponentBase, IDisposable
{
	[Inject] private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = default!;
	[Inject] private ILoggingService Logger { get; set; } = default!;
	[Inject] private IEnumerable<IAppSettingsTab> AppTabs { get; set; } = default!;

	protected override async Task OnInitializedAsync()
	{
		Logger.Process("INITIALIZING_ ASYNC {0}", nameof(SettingsLogs), LogLevel.Information);

		CascadingState.MainLayout?.Refresh(SuperAppSettingsNavigation.Build(AppTabs));

		try {
			// The store name must match the one the logs were written to, or the list comes back
			// without these records.
			MainLogs = await UpdatedStorage.DbStorage.GetAll<ClientLogs>("ClientsLogs");
		}
		catch (Exception ex) {
			await Logger.ProcessError(ex, nameof(SettingsLogs) + ".OnInitializedAsync");
			// Only the initial load reports the error to the user.
			SUtility.AddException(Snackbar, ex);
		}

		// Runs after success or failure, so the page leaves its loading state in both cases.
		IsLoading = false;
	}

	/// <summary>
	/// Starts as an empty list, so a render before or after a failed load still has a list to show.
	/// </summary>
	protected List<ClientLogs> MainLogs = new List<ClientLogs>();

	public void Dispose() {
		Logger.Process("DISPOSING_ {0}", nameof(SettingsLogs), LogLevel.Information);
	}

	protected bool IsDisabled;

	/// <summary>
	/// IsDisabled is reset on success and after an exception; an exception shows no snackbar.
	/// </summary>
	protected async Task RefreshLogs() {
		try
		{
			IsDisabled = true;
			MainLogs = await UpdatedStorage.DbStorage.GetAll<ClientLogs>("ClientsLogs");
			IsDisabled = false;
			// Requests a render so the replaced list appears as soon as it is loaded.
			StateHasChanged();
		}
		catch (Exception ex)
		{
			await Logger.ProcessError(ex, nameof(SettingsLogs) + "." + nameof(RefreshLogs));
			IsDisabled = false;
		}
	}
}
