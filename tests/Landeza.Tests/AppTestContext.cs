// Shared test set-up: the library's services registered as AddSharedFunctionality, AddSharedComponents and
// AddSharedMudServices register them (those take a WebAssemblyHostBuilder, which only runs in a browser), the start's
// shell, the backend stand-in in-process, and a fake browser for localStorage, the IndexedDB module and window functions.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Append.Blazor.Notifications;
using Blazored.LocalStorage;
using BlazorDexie.JsModule;
using Bunit;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Extension;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Services;
using Toolbelt.Blazor.Extensions.DependencyInjection;

// LandezaJson's registrations, SUtility's feedback services and the culture are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Landeza.Tests;

public class AppTestContext : BunitContext
{
    public const string Password = "Secret7x";
    static readonly Lazy<WebApplicationFactory<Program>> backend =
        new(() => new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("Admins:0", "admin")));

    /// <summary>The backend stand-in, one for all tests: its accounts outlive a test, so use <see cref="NewName"/>.</summary>
    public static WebApplicationFactory<Program> Backend => backend.Value;
    public static global::Backend.Store BackendStore => Backend.Services.GetRequiredService<global::Backend.Store>();
    public static string NewName(string prefix = "user") => prefix + Guid.NewGuid().ToString("N")[..8];

    public FakeBrowser Browser { get; } = new();
    public AppDescriptor Descriptor { get; } = new()
    {
        Key = "landeza", Hosts = ["localhost"], DevFrontendPort = 7180, FrontendBaseAddress = "https://localhost:7180",
        BackendBaseAddress = "https://localhost:6971", AboutLink = "https://localhost:7180/support/main",
        MainPath = "/groups/main", AppsInfos = [], AdminLimitKeys = [], IsDevelopment = true,
    };
    bool started;

    public AppTestContext()
    {
        LandezaJson.Register(ClientJsonContext.Default);
        // Password hashing in the backend and a busy machine outlast bUnit's one-second default.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var descriptor = Descriptor;
        // bUnit's placeholder would shadow the authorization service that AddAuthorizationCore adds with TryAdd.
        Services.RemoveAll<IAuthorizationService>();
        Services.AddSingleton<IJSRuntime>(Browser)
            .AddSingleton<IWebAssemblyHostEnvironment>(new HostEnvironment())
            // AddSharedFunctionality
            .AddScoped<TokenAuthenticationStateProvider>()
            .AddApiAuthorization().Services
            .AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<TokenAuthenticationStateProvider>())
            .AddScoped<IAuthenticationService, AuthenticationService>()
            .AddScoped<IAuthStateService, AuthStateService>()
            .AddTransient<IHttpService, HttpService>()
            .AddTransient<IAccessTokenProvider, AccessTokenProvider>()
            .AddTransient<DynamicBaseAddressHandler>(sp => new DynamicBaseAddressHandler(descriptor, sp))
            .AddScoped<DataService>()
            .AddScoped<Howler.Blazor.Components.IHowl, Howler.Blazor.Components.Howl>()
            .AddScoped<Howler.Blazor.Components.IHowlGlobal, Howler.Blazor.Components.HowlGlobal>()
            .AddScoped<ILoggingService, LoggingService>()
            .AddSingleton(typeof(CoalescingStringLocalizer))
            .AddSingleton<SharedData>()
            .AddSingleton<PublicCacheData>()
            .AddSingleton(descriptor)
            .AddScoped<DefaultDbDexieStorage>()
            .AddScoped<DbHelper.DbResolver>(sp => key =>
                key == nameof(DefaultDbDexieStorage) ? sp.GetRequiredService<DefaultDbDexieStorage>() : null)
            .AddScoped(typeof(IUpdatedStorage<>), typeof(UpdatedStorage<>))
            .AddScoped(typeof(IExportService<>), typeof(ExportService<>))
            .AddScoped(sp => new DefaultDbDexieDeclaration(new EsModuleFactory(sp.GetRequiredService<IJSRuntime>(), ""),
                sp.GetRequiredService<ILoggerFactory>()))
            .AddScoped<ClipboardService>()
            .AddTransient<AppStatusService>()
            .AddBlazoredLocalStorage(c => c.JsonSerializerOptions = LandezaJson.Use(new JsonSerializerOptions(JsonSerializerDefaults.Web)))
            .AddLocalization()
            .AddMemoryCache()
            .AddBlazorDownloadFile()
            .AddAuthorizationCore(o => o.AddCollAnonPolicies())
            .AddHttpClient("default", c => c.BaseAddress = new Uri(descriptor.DefaultConfiguration().BackendBaseAddress))
            // The default client reaches the backend stand-in in-process; a test may add its own primary handler.
            .ConfigurePrimaryHttpMessageHandler(() => Backend.Server.CreateHandler())
            .AddHttpMessageHandler<DynamicBaseAddressHandler>().Services
            .AddScoped<UserService>()
            // AddSharedComponents
            .AddNotifications()
            .AddScoped<ILandezaDialogService, LandezaDialogService>()
            .AddScoped<ITranscriptionService, TranscriptionService>()
            .AddScoped<ILlmExtractionService, LlmExtractionService>()
            .AddHeadElementHelper()
            // AddSharedMudServices
            .AddMudServices(c =>
            {
                c.SnackbarConfiguration.PositionClass = Defaults.Classes.Position.BottomRight;
                c.SnackbarConfiguration.PreventDuplicates = true;
                c.SnackbarConfiguration.ShowCloseIcon = true;
                c.SnackbarConfiguration.MaxDisplayedSnackbars = 5;
                c.SnackbarConfiguration.VisibleStateDuration = 5000;
                c.SnackbarConfiguration.SnackbarVariant = Variant.Text;
            }).AddScoped<MudLocalizer, LandezaMudLocalizer>()
            // the start (Landeza.Client/Program.cs)
            .AddCascadingAuthenticationState()
            .AddSingleton<IAppShell>(new AppShell())
            .AddSingleton<IAppFeatures>(new AppFeatures());
    }

    /// <summary>What the start's SetDefaultState does before the first render; runs once, on first use.</summary>
    public void Start()
    {
        if (started) return;
        started = true;
        LandezaJson.Verify();
        SUtility.UseFeedbackServices(Services.GetRequiredService<CoalescingStringLocalizer>(), Services.GetRequiredService<ILoggingService>());
        var storage = Services.GetRequiredService<IUpdatedStorage<DefaultDbDexieStorage>>();
        if (storage.GetLocalSync<ClientConfiguration>("ClientConfiguration") is null)
            storage.SetLocalSync("ClientConfiguration", Descriptor.DefaultConfiguration());
        var publicCache = Services.GetRequiredService<PublicCacheData>();
        publicCache.CurrentLanguageCode ??= storage.GetLocalSync<PublicCacheData>("PublicCacheData")?.CurrentLanguageCode ?? "en";
        storage.SetLocalSync("PublicCacheData", publicCache);
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture =
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-GB");
    }

    /// <summary>
    /// Renders the page at <paramref name="url"/> as the start's App does: inside CascadingState and SuperAppMainLayout,
    /// and waits until CascadingState's start-up has ended (its last call asks about the WeChat browser) online.
    /// </summary>
    public IRenderedComponent<TPage> RenderPage<TPage>(string url, Action<ComponentParameterCollectionBuilder<TPage>>? parameters = null)
        where TPage : IComponent
    {
        Start();
        Services.GetRequiredService<NavigationManager>().NavigateTo(url);
        var root = Root = Render<CascadingState>(p => p.AddChildContent<LayoutView>(l => l
            .Add(v => v.Layout, typeof(SuperAppMainLayout)).Add(v => v.ChildContent, parameters ?? (_ => { }))));
        root.WaitForState(() => root.Instance.State.IsOnline && Browser.Called("isWeChatBrowser"));
        return root.FindComponent<TPage>();
    }

    /// <summary>The CascadingState the last RenderPage rendered; its markup holds the nav bar too.</summary>
    public IRenderedComponent<CascadingState> Root { get; private set; } = null!;

    /// <summary>
    /// Finds elements and dispatches UI events on the renderer's dispatcher, so a render from the page's own async work
    /// (a late backend answer) can neither replace their handlers in between nor hold the events back past the call.
    /// </summary>
    public void Act(Action events) => Renderer.Dispatcher.InvokeAsync(events).GetAwaiter().GetResult();

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>Signs up through the library's AuthenticationService; the session is stored as the login form stores it.</summary>
    public async Task<JwtUser> SignUpAsync(string user, string password = Password)
    {
        Start();
        return Signed(await Get<IAuthenticationService>().SignUp(new LoginForm { Username = user, Password = password }));
    }

    /// <summary>Logs in through the library's AuthenticationService, signing the user up first if the login is refused.</summary>
    public async Task<JwtUser> SignInAsync(string user, string password = Password)
    {
        Start();
        var result = await Get<IAuthenticationService>().Login(new LoginForm { Username = user, Password = password });
        return result.IsValid ? Signed(result) : await SignUpAsync(user, password);
    }

    JwtUser Signed(WebResult result)
    {
        Assert.True(result.IsValid, result.ErrorMessage);
        var (user, _) = ((JwtUser, ThemeSettings))result.Data!;
        Get<IUpdatedStorage<DefaultDbDexieStorage>>().SetLocalSync("AuthData", user);
        return user;
    }

    // MudBlazor's services dispose only asynchronously.
    protected override void Dispose(bool disposing)
    {
        if (disposing) DisposeAsync().AsTask().GetAwaiter().GetResult();
        else base.Dispose(disposing);
    }

    sealed class HostEnvironment : IWebAssemblyHostEnvironment
    {
        public string Environment => "Development";
        public string BaseAddress => "http://localhost/";
    }

    sealed record AppShell(string BrandName = "Landeza", string LogoLightUrl = "", string LogoDarkUrl = "") : IAppShell
    {
        public Type NavBarComponentType => typeof(NavBar);
    }

    sealed record AppFeatures(bool HasGroups = true, bool HasDataExport = false) : IAppFeatures;
}

/// <summary>
/// The browser as the library's JS calls see it: localStorage in a dictionary, the IndexedDB module of the BlazorDexie
/// stand-in (stubs/Packages/wwwroot/dexie.js) in memory, the window functions of landeza.js answered with what a plain
/// desktop browser answers, and every other call (MudBlazor's) with the default.
/// </summary>
public class FakeBrowser : IJSInProcessRuntime, IJSObjectReference
{
    public Dictionary<string, string> LocalStorage { get; } = [];
    public Dictionary<string, (string KeyPath, bool Auto, SortedDictionary<string, (JsonNode Key, JsonNode Value)> Rows)> Stores { get; } = [];
    readonly List<(string Identifier, object?[] Args)> calls = [];
    /// <summary>A copy of the calls so far: the page's async work goes on calling while a test looks.</summary>
    public (string Identifier, object?[] Args)[] Calls { get { lock (calls) return [.. calls]; } }
    // An auto-increment store's next key passes the highest ever used, also after deletes and clears.
    readonly Dictionary<string, double> keyGenerators = [];
    /// <summary>Answers a test sets for other calls (e.g. a JS module's functions), by identifier.</summary>
    public Dictionary<string, Func<object?[], object?>> Answers { get; } = [];

    public bool Called(string identifier) => Calls.Any(c => c.Identifier == identifier);

    object? Call(string id, object?[]? args)
    {
        args ??= [];
        lock (calls) calls.Add((id, args));
        string Arg(int i) => args[i]?.ToString() ?? "";
        switch (id)
        {
            case "localStorage.getItem": return LocalStorage.GetValueOrDefault(Arg(0));
            case "localStorage.setItem": LocalStorage[Arg(0)] = Arg(1); return null;
            case "localStorage.removeItem": LocalStorage.Remove(Arg(0)); return null;
            case "localStorage.clear" or "clearLocalStorage": LocalStorage.Clear(); return null;
            case "localStorage.length": return LocalStorage.Count;
            case "localStorage.key": return LocalStorage.Keys.ElementAtOrDefault((int)args[0]!);
            case "localStorage.hasOwnProperty": return LocalStorage.ContainsKey(Arg(0));
            case "eval" when Arg(0) == "Object.keys(localStorage)": return LocalStorage.Keys.ToArray();
            case "import": return this;
            case "getLanguages": return new[] { "en-GB" };
            case "unregisterServiceWorkers": return "Successfully unregistered";
            case "open":
                foreach (var (name, options) in JsonSerializer.SerializeToNode(args[2])!.AsObject())
                    Stores.TryAdd($"{Arg(0)}/{name}", ((string)options!["keyPath"]!, (bool)options["autoIncrement"]!, new()));
                return null;
            case "run": return Run($"{Arg(0)}/{Arg(1)}", Arg(2), args[3] is string json ? JsonNode.Parse(json) : null);
            default: return Answers.TryGetValue(id, out var answer) ? answer(args) : null;
        }
    }

    /// <summary>One IndexedDB operation as dexie.js runs it; the answer is the JSON of the request's result.</summary>
    string Run(string storeName, string operation, JsonNode? arg)
    {
        var store = Stores[storeName];
        // IndexedDB orders numbers before strings.
        static string Order(JsonNode key) => key.GetValueKind() == JsonValueKind.Number
            ? "n" + key.GetValue<double>().ToString("00000000000000000000.####", CultureInfo.InvariantCulture) : "s" + key.ToJsonString();
        JsonNode? Put(JsonNode value, bool add)
        {
            var key = value[store.KeyPath];
            if (store.Auto && (key is null || key.GetValueKind() is JsonValueKind.Number && key.GetValue<double>() == 0))
                value[store.KeyPath] = key = keyGenerators[storeName] = keyGenerators.GetValueOrDefault(storeName) + 1;
            else if (store.Auto && key!.GetValueKind() == JsonValueKind.Number)
                keyGenerators[storeName] = Math.Max(keyGenerators.GetValueOrDefault(storeName), key.GetValue<double>());
            if (add && store.Rows.ContainsKey(Order(key!)))
                throw new JSException("ConstraintError: Key already exists in the object store.");
            store.Rows[Order(key!)] = (key!.DeepClone(), value.DeepClone());
            return key;
        }
        JsonNode? result = null;
        switch (operation)
        {
            case "add" or "put": result = Put(arg!, operation == "add"); break;
            case "bulkPut": foreach (var v in arg!.AsArray()) result = Put(v!, false); break;
            case "bulkDelete": foreach (var k in arg!.AsArray()) store.Rows.Remove(Order(k!)); break;
            case "delete": store.Rows.Remove(Order(arg!)); break;
            case "get": result = store.Rows.GetValueOrDefault(Order(arg!)).Value?.DeepClone(); break;
            case "clear": store.Rows.Clear(); break;
            case "getAll": result = new JsonArray(store.Rows.Values.Select(r => r.Value.DeepClone()).ToArray()); break;
            case "getAllKeys": result = new JsonArray(store.Rows.Values.Select(r => r.Key.DeepClone()).ToArray()); break;
        }
        return result?.ToJsonString() ?? "null";
    }

    static TValue As<TValue>(object? result) => result switch
    {
        TValue value => value,
        null => default!,
        _ => JsonSerializer.Deserialize<TValue>(JsonSerializer.Serialize(result))!,
    };

    public TValue Invoke<TValue>(string identifier, params object?[]? args) => As<TValue>(Call(identifier, args));
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) => ValueTask.FromResult(Invoke<TValue>(identifier, args));
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
        => InvokeAsync<TValue>(identifier, args);
    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}
