/*
 * Holds the app-wide client state (signed-in user, theme, online status, client configuration,
 * public cache, app list and any pending release) and cascades itself to all descendants, wrapped
 * around the MudBlazor theme, popover, dialog and snackbar providers. Startup reads cached
 * settings from local storage, pings the server, registers this instance with JavaScript so
 * scripts can call its JSInvokable methods, and starts the release watch. The Theme, User and
 * State setters persist or announce the new value, and a StateHasChanged flag on the value decides
 * whether a re-render follows. Open inline sheets and an unhandled pending release together decide
 * whether a location-changing handler is registered, which closes the top sheet on phones or sends
 * in-app navigation into the new release.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Services;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Components;

public class CascadingState : ComponentBase, IAsyncDisposable
{
    [Inject]
    public ILandezaDialogService DialogService { get; set; } = null!;

    [Inject]
    public ILoggingService Logger { get; set; } = null!;

    [Inject]
    private ILogger<CascadingState> LocalLogger { get; set; } = null!;

    [Inject]
    protected IAuthenticationService AuthenticationService { get; set; } = null!;

    [Inject]
    protected IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = null!;

    [Inject]
    private IJSRuntime Js { get; set; } = null!;

    [Inject]
    private DataService DataService { get; set; } = null!;

    [Inject]
    private AppStatusService Status { get; set; } = null!;

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;

    [Inject]
    private AppDescriptor Descriptor { get; set; } = null!;

    [Inject]
    private IAppShell Shell { get; set; } = null!;

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private CoalescingStringLocalizer Localizer { get; set; } = null!;

    [Inject]
    private IBrowserViewportService BrowserViewport { get; set; } = null!;

    [Inject]
    public PublicCacheData PublicCache { get; set; } = null!;

    public AppRelease RunningRelease => AppRelease.Running;

    /// <summary>
    /// Falls back to the configuration's version when the running release reports an empty or null
    /// version.
    /// </summary>
    public string? RunningVersion => string.IsNullOrEmpty(RunningRelease.Version) ? ClientConfiguration?.Version : RunningRelease.Version;

    public AppRelease? PendingRelease { get; private set; }

    public bool IsReleaseReloadAttempted { get; private set; }

    public bool IsPhone { get; private set; }

    public SuperAppMainLayout? MainLayout { get; set; }

    public List<AppInfo> CurrentApps = new List<AppInfo>();

    /// <summary>
    /// Both form-assist flags need a development descriptor as well as the configuration switch.
    /// </summary>
    public bool IsTranscriptionShown => Descriptor.IsDevelopment && ClientConfiguration.IsTranscriptionEnabled;

    public bool IsExtractionShown => Descriptor.IsDevelopment && ClientConfiguration.IsExtractionEnabled;

    public bool IsFormAssistShown => IsTranscriptionShown || IsExtractionShown;

    /// <summary>
    /// A fixed id per instance, so DisposeAsync unsubscribes exactly the observer that
    /// OnAfterRenderAsync subscribed.
    /// </summary>
    private readonly Guid viewportObserverId = Guid.NewGuid();

    private const string DarkModeCssClass = "dark";

    private DotNetObjectReference<CascadingState>? jsObjectReference;

    /// <summary>
    /// Read during BuildRenderTree to pass dark mode to MudThemeProvider.
    /// </summary>
    private bool _isDarkMode => theme?.IsDark() ?? false;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public EventCallback<JwtUser> UserChanged { get; set; }

    [Parameter]
    public EventCallback<OnlineState> StateChanged { get; set; }

    /// <summary>
    /// Starts as a default instance so the computed flags above can be read before
    /// OnInitializedAsync replaces it.
    /// </summary>
    public Landeza.Shared.ClientConfiguration ClientConfiguration { get; set; } = new Landeza.Shared.ClientConfiguration();

    private ThemeSettings theme = new ThemeSettings();

    public ThemeSettings Theme
    {
        get => theme;
        set
        {
            // A value without the flag, including null, is only stored and persisted: the page's
            // dark class is not touched and nothing re-renders.
            if ((value is not { StateHasChanged: true })) // In this case, not set it to true and just save it.
            {
                theme = value!;
                UpdatedStorage.SetLocalSync("ThemeSettings", theme);
            }
            else
            {
                // The flag is cleared before storing, so the persisted copy is unflagged and a
                // later plain assignment of the same object stays on the quiet branch.
                value.StateHasChanged = false; // reset to false, because the value is changed using extension and was set to true before.
                theme = value;
                UpdatedStorage.SetLocalSync("ThemeSettings", theme);

                if (theme.IsDark())
                    Status.AddHtmlClass(DarkModeCssClass);
                else
                    Status.RemoveHtmlClass(DarkModeCssClass);

                MainLayout?.RefreshTheme(theme);
                StateHasChanged(); // Current Layout.
            }
        }
    }

    private JwtUser? user;

    public JwtUser? User
    {
        get => user;
        set
        {
            // Both branches persist under "AuthData" and raise UserChanged without awaiting it;
            // only a flagged value also re-renders this component.
            if (value is not { StateHasChanged: true }) // In this case, not set it to true and just save it.
            {
                user = value;
                UpdatedStorage.SetLocalSync("AuthData", user);
                if (UserChanged.HasDelegate)
                    UserChanged.InvokeAsync(value);
            }
            else
            {
                value.StateHasChanged = false; // reset to false, because the value is changed using extension and was set to true before.
                user = value;
                UpdatedStorage.SetLocalSync("AuthData", user);
                StateHasChanged(); // Current Layout.

                if (UserChanged.HasDelegate)
                    UserChanged.InvokeAsync(value);
            }
        }
    }

    /// <summary>
    /// Kept in opening order, so the last entry is the topmost sheet that CloseTopSheet and
    /// OnLocationChanging close first.
    /// </summary>
    private readonly List<Landeza.Client.SharedComponents.Components.Atoms.InlineFormShell> openSheets = new();

    public void TrackSheet(Landeza.Client.SharedComponents.Components.Atoms.InlineFormShell sheet, bool isOpen)
    {
        // Repeated reports of the same state are ignored, so opening one sheet twice adds it once
        // and the guard is reevaluated only on a real change.
        bool wasOpen = openSheets.Contains(sheet);
        if (isOpen == wasOpen) return;

        if (isOpen) openSheets.Add(sheet);
        else openSheets.Remove(sheet);
        UpdateNavigationGuard();
    }

    // Uses a single key so the release notice replaces itself instead of stacking.
    private const string ReleaseSnackbarKey = "landeza-release";

    private IDisposable? navigationGuard;

    /// <summary>
    /// After a reload to the pending release has already been attempted, navigation is no longer
    /// redirected.
    /// </summary>
    private bool IsReleaseNavigationPending => PendingRelease is not null && !IsReleaseReloadAttempted;

    private void UpdateNavigationGuard()
    {
        // The early return keeps at most one handler registered: it is added when the first reason
        // to guard appears and disposed when the last one goes.
        bool shouldGuard = openSheets.Count > 0 || IsReleaseNavigationPending;
        if (shouldGuard == (navigationGuard is not null)) return;

        if (!shouldGuard)
        {
            navigationGuard!.Dispose();
            navigationGuard = null;
            return;
        }

        navigationGuard = Navigation.RegisterLocationChangingHandler(OnLocationChanging);
    }

    protected override void OnInitialized()
    {
        // Runs the User setter with the stored value, which persists it again and raises
        // UserChanged for listeners.
        User = UpdatedStorage.GetLocalSync<JwtUser>("AuthData");
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The viewport subscription is made once, on the first render; a failure is logged and the
        // phone flag then keeps its default.
        if (!firstRender) return;

        try
        {
            await BrowserViewport.SubscribeAsync(viewportObserverId, OnViewportChanged);
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(OnAfterRenderAsync)}");
        }
    }

    private void OnViewportChanged(BrowserViewportEventArgs args)
    {
        // Only the Xs and Sm breakpoints count as a phone, and only a change re-renders, through
        // InvokeAsync because the callback comes from the viewport service.
        bool isPhone = args.Breakpoint is Breakpoint.Xs or Breakpoint.Sm;
        if (isPhone == IsPhone) return;

        IsPhone = isPhone;
        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The CascadingValue is closed over the runtime type, so a derived state class cascades as
        // itself and matches a LocalizableComponentBase whose TState is that derived type.
        Type genericType = typeof(CascadingValue<>).MakeGenericType(GetType());

        builder.OpenComponent(0, genericType);
        builder.AddAttribute(1, "Value", this);
        // Not fixed, so consumers re-render whenever this component re-renders with new state.
        builder.AddAttribute(2, "IsFixed", false);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(child =>
        {
            // The providers are rendered ahead of the child content so dialogs, popovers and
            // snackbars raised anywhere below have a host.
            child.OpenComponent<MudThemeProvider>(0);
            child.AddAttribute(1, nameof(MudThemeProvider.IsDarkMode), _isDarkMode);
            child.AddAttribute(2, nameof(MudThemeProvider.Theme), Shell.Theme);
            child.CloseComponent();

            child.OpenComponent<MudPopoverProvider>(3);
            child.CloseComponent();

            child.OpenComponent<MudDialogProvider>(4);
            child.CloseComponent();

            child.OpenComponent<MudSnackbarProvider>(5);
            child.CloseComponent();

            child.AddContent(6, ChildContent);
        }));
        builder.CloseComponent();
    }

    private OnlineState state = new OnlineState();

    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", nameof(CascadingState), LogLevel.Information);
        try
        {
            // The cached configuration is applied first, else the descriptor's default. It is
            // replaced only by a server copy flagged IsOnlineSynced, so offline starts keep the last
            // synced settings.
            ClientConfiguration = await UpdatedStorage.GetLocal<Landeza.Shared.ClientConfiguration>("ClientConfiguration") ?? Descriptor.DefaultConfiguration();

            // The server copy replaces the cached one only when it is flagged IsOnlineSynced, and
            // is then cached for the next start.
            Landeza.Shared.ClientConfiguration clientConfiguration = await DataService.GetClientConfiguration(default);
            if (clientConfiguration.IsOnlineSynced)
            {
                ClientConfiguration = clientConfiguration;
                await UpdatedStorage.SetLocal("ClientConfiguration", ClientConfiguration);
            }

            ThemeSettings? themeSettings = await UpdatedStorage.GetLocal<ThemeSettings>("ThemeSettings");
            if (themeSettings is not null)
            {
                // Assigned to the field rather than Theme, so the loaded settings are not written
                // back; the dark class is applied here by hand instead.
                theme = themeSettings;

                if (theme.IsDark())
                    Status.AddHtmlClass(DarkModeCssClass);
                else
                    Status.RemoveHtmlClass(DarkModeCssClass);

                StateHasChanged();
            }

            if (PublicCache.CurrentLanguageCode is null)
            {
                // Storage is read only when the injected cache has no language code; if nothing is
                // stored, the injected instance stays.
                PublicCache = await UpdatedStorage.GetLocal<PublicCacheData>("PublicCacheData") ?? PublicCache;
            }

            // Sets the online state from a ping before the JavaScript callbacks are registered.
            await ManualCheckIfOnline();

            jsObjectReference = DotNetObjectReference.Create(this);
            // Hands the JavaScript side a reference it uses to call the JSInvokable methods below;
            // the reference is disposed in DisposeAsync.
            await Js.InvokeVoidAsync("cascadingStateInstanceReference", jsObjectReference);

            Status.StartReleaseWatch();

            IList<AppInfo> appInfos = await UpdatedStorage.GetLocal<IList<AppInfo>>("AppsCollection");
            // A missing or empty stored list is replaced by the descriptor's apps, which are also
            // written back to storage.
            if (appInfos is null || appInfos.Count == 0)
                await UpdatedStorage.SetLocal("AppsCollection", appInfos = Descriptor.AppsInfos);
            CurrentApps = appInfos.ToList();

            if (PublicCache.IsServicePingOn)
                Status.StartStopOnlinePing(start: true);

            // Redirects WeChat's browser to the /wechat page, replacing the history entry; the
            // Contains check stops it redirecting again once there.
            if (Status.IsWeChatBrowser() && !Navigation.Uri.Contains("/wechat"))
                Navigation.NavigateTo("/wechat", false, true);
        }
        catch (Exception ex)
        {
            // A failure in any step skips every step after it, so a failed ping also leaves
            // JavaScript registration and the release watch unstarted.
            await Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(OnInitializedAsync)}");
        }
    }

    public async ValueTask Logout(string reason)
    {
        // The reason popup is awaited before the logout call runs.
        await DialogService.ShowPopup(reason);
        await DataService.Logout();
    }

    public virtual async ValueTask UpdatePublicCache(PublicCacheData publicCacheData)
    {
        try
        {
            // Stores a fresh instance filled by Set from the argument, persists it, then
            // re-renders.
            PublicCache = new PublicCacheData().Set(publicCacheData);
            await UpdatedStorage.SetLocal("PublicCacheData", PublicCache);
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(UpdatePublicCache)}");
        }
    }

    public virtual void UpdatePublicCacheNoStateHasChanged(PublicCacheData publicCacheData)
    {
        try
        {
            PublicCache = new PublicCacheData().Set(publicCacheData);
            // The storage write is scheduled and not awaited, so it finishes after this method
            // returns and its failures are not caught here.
            InvokeAsync(() => { _ = UpdatedStorage.SetLocal("PublicCacheData", PublicCache); });
        }
        catch (Exception ex)
        {
            Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(UpdatePublicCacheNoStateHasChanged)}");
        }
    }

    public async Task ManualCheckIfOnline()
    {
        await UpdateIsOnline(await DataService.Ping());
    }

    /// <summary>
    /// Only re-renders; callers change CurrentApps themselves before calling.
    /// </summary>
    public void RefreshCurrentApps() => StateHasChanged();

    [JSInvokable]
    public async Task CloseTopSheet()
    {
        // Does nothing when no sheet is open.
        if (openSheets.Count == 0) return;
        await openSheets[openSheets.Count - 1].RequestClose();
    }

    [JSInvokable]
    public async Task LogFromJs(string message, string where)
    {
        try
        {
            // The script's message is wrapped in an exception so it reaches the same storage log
            // as .NET errors.
            await ProcessError(new Exception(message), where);
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, nameof(CascadingState) + "." + nameof(LogFromJs));
        }
    }

    [JSInvokable]
    public async Task UpdateIsOnline(bool isOnline)
    {
        // Cancellation is swallowed silently; any other failure is logged.
        try
        {
            // Only a real change acts. Going offline starts the ping and marks the configuration
            // unsynced; coming online stops the ping unless service ping is on. Coming back online
            // with an unsynced configuration refetches it, the same rule as at startup.
            if (isOnline != state.IsOnline)
            {
                // The flag routes this through the State setter's re-rendering branch.
                State = new OnlineState { StateHasChanged = true, IsOnline = isOnline };
                if (!isOnline)
                {
                    Status.StartStopOnlinePing(start: true);
                    ClientConfiguration.IsOnlineSynced = false;
                    await UpdatedStorage.SetLocal("ClientConfiguration", ClientConfiguration);
                }
                else if (PublicCache.IsServicePingOn == false)
                {
                    Status.StartStopOnlinePing(start: false);
                }

                if (isOnline && !ClientConfiguration.IsOnlineSynced)
                {
                    Landeza.Shared.ClientConfiguration clientConfiguration = await DataService.GetClientConfiguration(default);
                    if (clientConfiguration.IsOnlineSynced)
                    {
                        ClientConfiguration = clientConfiguration;
                        await UpdatedStorage.SetLocal("ClientConfiguration", ClientConfiguration);
                    }
                }
            }
        }
        catch (TaskCanceledException) { }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(UpdateIsOnline)}");
        }
    }

    public OnlineState State
    {
        get => state;
        set
        {
            // Same pattern as Theme and User: both branches raise StateChanged, only a flagged
            // value re-renders.
            if (!value.StateHasChanged) // In this case, not set it to true and just save it.
            {
                state = value;
                if (StateChanged.HasDelegate)
                    StateChanged.InvokeAsync(value);
            }
            else
            {
                value.StateHasChanged = false; // reset to false, because the value is changed using extension and was set to true before.
                state = value;
                StateHasChanged(); // Current Layout.

                if (StateChanged.HasDelegate)
                    StateChanged.InvokeAsync(value);
            }
        }
    }

    [JSInvokable]
    public void UpdateRelease(string commit, string version)
    {
        // Nothing is decided while either the running commit or the reported commit is empty.
        if (string.IsNullOrEmpty(RunningRelease.Commit) || string.IsNullOrEmpty(commit))
            return;

        // A report of the running commit clears the pending release; any other commit becomes the
        // pending release. For example, running commit "a1" with a report of "a1" sets it to null
        // and removes an existing notice.
        AppRelease? pending = commit == RunningRelease.Commit
            ? null
            : new AppRelease(commit, version);
        // An unchanged pending release leaves the notice and guard as they are.
        if (pending == PendingRelease)
            return;

        PendingRelease = pending;
        ShowReleaseNotice();
        StateHasChanged();
    }

    private void ShowReleaseNotice()
    {
        // The old notice is removed first, so it also disappears when the pending release has just
        // been cleared.
        Snackbar.RemoveByKey(ReleaseSnackbarKey);
        // Recomputed from the status service for the pending commit; the guard is updated next
        // because IsReleaseNavigationPending depends on this flag.
        IsReleaseReloadAttempted = PendingRelease is not null && Status.IsReleaseReloadAttempted(PendingRelease.Commit);
        UpdateNavigationGuard();

        if (PendingRelease is null)
            return;

        // A release already tried shows a warning with "Try again"; a fresh release shows an info
        // notice with "Update".
        var message = IsReleaseReloadAttempted
            ? Localizer["The new version of {0} did not load.", Shell.BrandName]
            : Localizer["A new version of {0} is ready.", Shell.BrandName];

        Snackbar.Add(
            message,
            IsReleaseReloadAttempted ? Severity.Warning : Severity.Info,
            mudSnackbar =>
            {
                // The notice stays until the user acts, and its button runs ReloadToRelease.
                mudSnackbar.RequireInteraction = true;
                mudSnackbar.Action = IsReleaseReloadAttempted ? Localizer["Try again"] : Localizer["Update"];
                mudSnackbar.ActionVariant = Variant.Filled;
                mudSnackbar.ActionColor = Color.Primary;
                mudSnackbar.OnClick = async _ => await ReloadToRelease();
            },
            key: ReleaseSnackbarKey);
    }

    private async ValueTask OnLocationChanging(LocationChangingContext context)
    {
        await Task.Yield();

        // On phones an open sheet wins over a release redirect: navigation is cancelled and only
        // the top sheet closes.
        if (IsPhone && openSheets.Count > 0)
        {
            context.PreventNavigation();
            await openSheets[openSheets.Count - 1].RequestClose();
            return;
        }

        if (!IsReleaseNavigationPending)
            return;

        var targetUrl = Navigation.ToAbsoluteUri(context.TargetLocation);
        // Targets outside the app's base address are never redirected.
        if (!targetUrl.AbsoluteUri.StartsWith(Navigation.BaseUri, StringComparison.OrdinalIgnoreCase))
            return;

        var currentUrl = new Uri(Navigation.Uri);
        // Targets that match the current address up to the query pass through, so a change of
        // fragment alone, such as #a to #b, is not redirected.
        if (targetUrl.GetLeftPart(UriPartial.Query) == currentUrl.GetLeftPart(UriPartial.Query))
            return;

        context.PreventNavigation();
        // The in-app navigation is cancelled and the target is handed over, so the load into the
        // new release lands on the page the user asked for.
        Status.NavigateToRelease(PendingRelease!.Commit, targetUrl.AbsoluteUri);
    }

    public async Task ReloadToRelease(CancellationToken ct = default)
    {
        try
        {
            // Passes an empty commit when no release is pending.
            await Status.ReloadToRelease(PendingRelease?.Commit ?? string.Empty, IsReleaseReloadAttempted, ct);
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, $"{nameof(CascadingState)}.{nameof(ReloadToRelease)}");
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The guard and JavaScript reference are released before the asynchronous unsubscribe.
        navigationGuard?.Dispose();
        jsObjectReference?.Dispose();

        try
        {
            await BrowserViewport.UnsubscribeAsync(viewportObserverId);
        }
        catch (JSDisconnectedException)
        {
            // Circuit disposed after the JS runtime — nothing to clean up.
        }
    }

    /// <summary>
    /// Writes to the local database log; if that write fails, the failure goes to the logging
    /// service instead.
    /// </summary>
    public async ValueTask ProcessError(Exception ex, string @where)
    {
        try
        {
            await UpdatedStorage.DbStorage.AddLog(ex, where);
        }
        catch (Exception exception)
        {
            await Logger.ProcessError(exception, nameof(CascadingState) + "." + nameof(ProcessError));
        }
    }

    public async ValueTask ProcessWarning(string message, string @where)
    {
        try
        {
            // The warning goes to the component's logger first, then to the database log.
            LocalLogger.LogWarning(message);
            await UpdatedStorage.DbStorage.AddLog(message, where);
        }
        catch (Exception exception)
        {
            await Logger.ProcessError(exception, nameof(CascadingState) + "." + nameof(ProcessWarning));
        }
    }
}
