/*
 * Admin page that lists server log entries, loading them from a local "ServerLogs" cache or from
 * the server depending on connectivity, and filtering them in memory by level and message text.
 * OnInitializedAsync fills MainLogs, the full loaded set, and a level list kept in
 * PrivateCacheData. Search derives Logs, the displayed subset, from MainLogs. RefreshLogs reloads
 * MainLogs and then reapplies Search. DeleteBefore confirms with the user, deletes on the server,
 * then calls RefreshLogs.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using MudBlazor;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Components.Atoms;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.Data;
using Landeza.Shared.LogsModels;

namespace Landeza.Client.SharedComponents.Pages;

[Authorize(Policy = "isAdmin")]
[Route("/admin/logs")]
public partial class AdminLogs : LocalizableComponentBase
{
    #region Commons

    [Inject]
    private IAppShell AppShell { get; set; } = null!;

    #endregion

    #region Variables

    [Inject]
    private DataService DataService { get; set; } = null!;

    [Inject]
    private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = null!;

    [Inject]
    private ILoggingService Logger { get; set; } = null!;

    private bool isDeleteOpen;
    private bool isDeleting;
    private PrivateCacheData privateCacheData = null!;
    /// <summary>
    /// Carries the selected level, search text, record limit, delete cutoff date and the level
    /// choices.
    /// </summary>
    private LogsFilter LogsFilter = new();
    /// <summary>
    /// MainLogs is never filtered; Logs is rebuilt from it by Search, so filters can change without
    /// reloading.
    /// </summary>
    private IList<ViewLog> MainLogs = new List<ViewLog>();
    private IList<ViewLog> Logs = new List<ViewLog>();

    #endregion

    #region Constructors and destructors

    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", "AdminLogs", LogLevel.Information);
        CascadingState.MainLayout?.Refresh(SuperAppAdminNavigation.Items);

        try
        {
            // Loaded first because later steps read its LogTypes and write LastCacheViewLogs into
            // it.
            privateCacheData = await UpdatedStorage.GetLocal<PrivateCacheData>("PrivateCacheData");

            if (CascadingState.State.IsOnline)
            {
                // Even online, the cached set wins; the server is queried only when the cache is
                // empty, so older entries stay until RefreshLogs runs.
                MainLogs = await UpdatedStorage.GetAll<ViewLog>("ServerLogs");

                if (MainLogs.Count == 0)
                {
                    MainLogs = await this.DataService.GetLogs(LogsFilter.CurrentMaxRecords);
                    await UpdatedStorage.SetAll<ViewLog>("ServerLogs", MainLogs);
                    // The timestamp is set only when data actually came from the server.
                    this.privateCacheData.LastCacheViewLogs = DateTime.Now.Ticks;
                }
            }
            else
            {
                MainLogs = await UpdatedStorage.GetAll<ViewLog>("ServerLogs");
            }

            // A stored level list is reused, so the dropdown does not depend on the logs loaded
            // this time.
            if (this.privateCacheData.LogTypes.Count > 0)
            {
                LogsFilter.LogTypes = this.privateCacheData.LogTypes;
            }

            LogsFilter.CurrentLogType = "All";

            // Levels are built only online and only when none were stored. For example, levels
            // Error, Information, Error give All, Error, Information.
            if (MainLogs.Count > 0 && CascadingState.State.IsOnline && LogsFilter.LogTypes.Count == 0)
            {
                this.privateCacheData.LogTypes = LogsFilter.LogTypes = MainLogs.Select(l => l.Level).Distinct().Select(t => new LogType { Type = t }).Prepend(new LogType { Type = "All" }).ToList();
            }

            await UpdatedStorage.SetLocal<PrivateCacheData>("PrivateCacheData", this.privateCacheData);

            // The initial view is an unfiltered copy, matching the "All" level just selected.
            Logs = MainLogs.ToList();
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "AdminLogs.OnInitializedAsync");
            Landeza.Client.SharedComponents.Helpers.SUtility.AddException(Snackbar, ex);
        }

        // Cleared even after a failure, so the page renders with whatever collections were set.
        this.IsLoading = false;
    }

    public void Dispose()
    {
        Logger.Process("DISPOSING_ {0}", "AdminLogs", LogLevel.Information);
    }

    #endregion

    #region Methods

    private void OnChangedLogType(ChangeEventArgs change)
    {
        // Only records the choice; Logs is unchanged until Search runs.
        LogsFilter.CurrentLogType = change.Value?.ToString();
    }

    private void OnChangedLogTypeMud(string value)
    {
        LogsFilter.CurrentLogType = value;
    }


    private string LogTypeLabel(string logType)
    {
        // "All" is the sentinel for no level filter and gets a localized label; other levels show
        // as stored.
        return logType == "All" ? (string)Localizer["All levels"] : logType;
    }

    private async Task Search()
    {
        try
        {
            // Four cases from two conditions: whether search text is present and whether the level
            // is "All".
            if (string.IsNullOrEmpty(LogsFilter.Search))
            {
                if (LogsFilter.CurrentLogType == "All")
                {
                    Logs = MainLogs.ToList();
                }
                else
                {
                    Logs = MainLogs.Where(ml => ml.Level == LogsFilter.CurrentLogType).ToList();
                }
            }
            else
            {
                if (LogsFilter.CurrentLogType == "All")
                {
                    // Matching is a case-insensitive substring test, so "Timeout" matches
                    // "Connection timeout".
                    Logs = MainLogs.Where(vl => string.IsNullOrEmpty(LogsFilter.Search) || vl.RenderedMessage.ToLower().Contains(LogsFilter.Search?.ToLower() ?? string.Empty)).ToList();
                }
                else
                {
                    Logs = MainLogs.Where(vl => vl.Level == LogsFilter.CurrentLogType && (string.IsNullOrEmpty(LogsFilter.Search) || vl.RenderedMessage.ToLower().Contains(LogsFilter.Search?.ToLower() ?? string.Empty))).ToList();
                }
            }
        }
        catch (Exception ex)
        {
           // On an exception Logs keeps its previous contents.
           await Logger.ProcessError(ex, "AdminLogs.Search");
        }
    }

    private async Task RefreshLogs()
    {
        try
        {
            if (CascadingState.State.IsOnline)
            {
                // Unlike initialization, a refresh bypasses the cache when online and overwrites
                // it with the server result.
                MainLogs = await this.DataService.GetLogs(LogsFilter.CurrentMaxRecords);
                await UpdatedStorage.SetAll<ViewLog>("ServerLogs", MainLogs);
            }
            else
            {
                MainLogs = await UpdatedStorage.GetAll<ViewLog>("ServerLogs");
            }

            Logs = MainLogs.ToList();

            // Offline, or with no results, the previous level list and cache time are kept.
            if (CascadingState.State.IsOnline && MainLogs.Count > 0)
            {
                privateCacheData.LastCacheViewLogs = DateTime.Now.Ticks;
                privateCacheData.LogTypes = LogsFilter.LogTypes = MainLogs.Select(l => l.Level).Distinct().Select(t => new LogType { Type = t }).Prepend(new LogType { Type = "All" }).ToList();
                await UpdatedStorage.SetLocal<PrivateCacheData>("PrivateCacheData", privateCacheData);
            }

            // Reapplies the user's current level and text filter to the reloaded set.
            await Search();

            StateHasChanged();
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "AdminLogs.RefreshLogs");
        }
    }

    private async Task DeleteBefore()
    {
        // Any answer other than Yes leaves the logs untouched.
        if (await DialogService.ShowPopup(
                (string)Localizer["Delete every log older than {0}? This cannot be undone.",
                LogsFilter.DeleteBeforeDate.ToShortDateString()],
                PopupType.YesNo, PopupStyle.Warning) != PopupAnswer.Yes)
            return;

        // The flag spans both the server delete and the reload, and the delete panel closes before
        // the refresh.
        isDeleting = true;
        await this.DataService.DeleteOlderLogsThan(LogsFilter);
        isDeleteOpen = false;
        await RefreshLogs();
        isDeleting = false;
    }

    #endregion
}
