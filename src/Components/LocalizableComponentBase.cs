/*
 * Base for components that read the cascaded app state, with shared data, dialogs, localizer and
 * snackbar injected. It queues work until the app is online: WhenOnline adds jobs,
 * StartOnlinePolling checks the cascaded state on a timer, and the first online tick runs the
 * queued jobs once, re-renders and stops polling. The non-generic class binds it to CascadingState
 * and SharedData.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Shared;

namespace Landeza.Client.SharedComponents.Components;

public class LocalizableComponentBase : LocalizableComponentBase<CascadingState, SharedData>;

public class LocalizableComponentBase<TState, TData> : ComponentBase, IAsyncDisposable where TState : CascadingState, new() where TData : SharedData, new()
{
    [CascadingParameter]
    public required TState CascadingState { get; set; }

    [Inject]
    public TData SharedData { get; set; } = new();

    [Inject]
    public ILandezaDialogService DialogService { get; set; } = null!;

    [Inject]
    public IWebAssemblyHostEnvironment Env { get; set; } = null!;

    [Inject]
    public CoalescingStringLocalizer Localizer { get; set; } = null!;

    [Inject]
    public ISnackbar Snackbar { get; set; } = null!;

    protected List<Func<Task>> AfterRenderAsyncJobs = new List<Func<Task>>();

    protected bool IsLoading = true;

    /// <summary>
    /// True while loading or whenever the cascaded state reports offline.
    /// </summary>
    protected bool IsDefaultDisabled => IsLoading || CascadingState.State.IsOffline;

    private readonly List<Func<Task>> _onlineJobs = new();

    private CancellationTokenSource? _onlinePolling;

    protected void WhenOnline(Func<Task> job) => _onlineJobs.Add(job);

    protected void StartOnlinePolling(TimeSpan? interval = null)
    {
        // A running poll is kept, so a second call is ignored even with a different interval; the
        // default is 10 seconds.
        if (_onlinePolling is not null) return;
        _onlinePolling = new CancellationTokenSource();
        _ = PollUntilOnline(interval ?? TimeSpan.FromSeconds(10), _onlinePolling.Token);
    }

    protected void StopOnlinePolling()
    {
        _onlinePolling?.Cancel();
        _onlinePolling?.Dispose();
        _onlinePolling = null;
    }

    private async Task PollUntilOnline(TimeSpan interval, CancellationToken ct)
    {
        using var timer = new PeriodicTimer(interval);
        try
        {
            while (await timer.WaitForNextTickAsync(ct))
            {
                // Null state counts as offline, so the loop continues unless IsOffline is
                // explicitly false.
                if (CascadingState?.State?.IsOffline != false) continue;

                // Polling is stopped and the queue is copied and cleared before the jobs run. Jobs
                // queued during the run wait for the next poll. A failing job is logged and the
                // later ones still run.
                StopOnlinePolling();
                var jobs = _onlineJobs.ToList();
                _onlineJobs.Clear();
                foreach (var job in jobs)
                {
                    try
                    {
                        await InvokeAsync(job);
                    }
                    catch (Exception ex)
                    {
                        await CascadingState.ProcessError(ex, $"{GetType().Name}.{nameof(PollUntilOnline)}");
                    }
                }
                // Re-renders once after all jobs have run, whether or not any failed.
                await InvokeAsync(StateHasChanged);
                return;
            }
        }
        catch (OperationCanceledException) { }
    }

    public virtual ValueTask DisposeAsync()
    {
        StopOnlinePolling();
        // Also runs the derived class's Dispose when it implements IDisposable.
        if (this is IDisposable disposable) disposable.Dispose();
        GC.SuppressFinalize(this);
        return ValueTask.CompletedTask;
    }
}
