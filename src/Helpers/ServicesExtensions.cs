/*
 * Sets up the client services shared by every app assembly: JSON context registration, logging
 * levels, authentication, HTTP, browser storage, localization, caching and authorization. The
 * AppDescriptor passed in is registered as a singleton. It also builds each
 * DynamicBaseAddressHandler and supplies the base address of the named "default" HttpClient. A
 * single scoped TokenAuthenticationStateProvider instance is also served as the
 * AuthenticationStateProvider. If any registration throws, the exception is written to the
 * console, and the collection is returned with whatever was added before the failure.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using BlazorDexie.JsModule;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared;
using Landeza.Shared.Json;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Helpers;

public static class ServicesExtensions
{

    /// <summary>
    /// Add here services that you want available for all Assemblies.
    /// </summary>
    public static IServiceCollection AddSharedFunctionality(
        this WebAssemblyHostBuilder builder, AppDescriptor descriptor)
    {
        // Register the app's json context layer.
        LandezaJson.Register(ClientJsonContext.Default);
        // Strict JSON handling is switched on only in the development environment.
        LandezaJson.Strict = builder.HostEnvironment.IsDevelopment();
        // The callback only writes to the console. It names the type that crossed JSON without a
        // registered context, so that gap can be found during testing.
        LandezaJson.FallbackUsed = type => Console.WriteLine(
            $"{type.FullName} crosses JSON but no JsonSerializerContext registers it.");
        // Everything in this block is caught below, so a failed registration does not stop the
        // host from starting.
        try
        {
            // Production keeps Warning and above. Development and any other environment log from
            // Information upward.
            builder.Logging.SetMinimumLevel(builder.HostEnvironment.IsProduction() ? LogLevel.Warning : LogLevel.Information);
            builder.Logging.Configure(o => o.ActivityTrackingOptions = ActivityTrackingOptions.None);
            // LogLevel.None turns off output for authorization categories matching this pattern.
            builder.Logging.AddFilter("Microsoft.AspNetCore.Authorization.*", LogLevel.None);

            return builder.Services
                .AddScoped<TokenAuthenticationStateProvider>()
                .AddApiAuthorization().Services
                .AddScoped<AuthenticationStateProvider>(
                    services =>
                    {
                        // Code asking for AuthenticationStateProvider gets the same scoped
                        // instance as code asking for the concrete type. State changes raised
                        // through one are therefore seen through the other.
                        return services.GetRequiredService<TokenAuthenticationStateProvider>();
                    })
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
                .AddScoped(provider =>
                {
                    // A new DefaultDbDexieDeclaration is built once per scope from the JS runtime
                    // and the logger factory.
                    var jsRuntime = provider.GetRequiredService<IJSRuntime>();
                    var loggerFactory = provider.GetRequiredService<ILoggerFactory>();
                    var moduleFactory = new EsModuleFactory(jsRuntime, "");
                    return new DefaultDbDexieDeclaration(moduleFactory, loggerFactory);
                })
                .AddScoped<ClipboardService>()
                .AddTransient<AppStatusService>()
                .AddBlazoredLocalStorage(config =>
                {
                    // Local storage serializes through the same LandezaJson setup as the rest of
                    // the app, starting from the Web defaults (camel case, case-insensitive
                    // reads).
                    config.JsonSerializerOptions = LandezaJson.Use(new JsonSerializerOptions(JsonSerializerDefaults.Web));
                })
                .AddLocalization()
                .AddMemoryCache()
                .AddBlazorDownloadFile()
                .AddAuthorizationCore(options =>
                {
                    options.AddCollAnonPolicies();
                })
                .AddHttpClient("default", c =>
                {
                    // The base address is read once, at registration time.
                    // DynamicBaseAddressHandler, built from the same descriptor, runs on every
                    // request sent through this client.
                    c.BaseAddress = new Uri(descriptor.DefaultConfiguration().BackendBaseAddress);
                })
                .AddHttpMessageHandler<DynamicBaseAddressHandler>().Services
                .AddScoped<UserService>();
        }
        catch (Exception e)
        {
            // Only a console line is written here, and then execution falls through to the return
            // below.
            Console.WriteLine($"Exception at AddSharedFunctionality: {e}");
        }

        // Reached only after an exception. It returns the partly filled collection, so the
        // caller's chain still works.
        return builder.Services;
    }
}
