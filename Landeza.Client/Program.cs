using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Landeza.Client;
using Landeza.Client.SharedComponents.Extension;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

// wwwroot/appsettings.json, section "App" (an empty JSON list binds as null).
var app = builder.Configuration.GetSection("App").Get<AppDescriptor>()!;
// Get returns null when the "App" section is missing, and the "with" copy then throws at start-up.
// The copy turns null lists into empty ones, so later code never sees null. IsDevelopment always
// comes from the host environment and never from the settings.
var descriptor = app with
{
    AppsInfos = app.AppsInfos ?? [],
    AdminLimitKeys = app.AdminLimitKeys ?? [],
    IsDevelopment = builder.HostEnvironment.IsDevelopment(),
};

builder.AddSharedFunctionality(descriptor);
builder.AddSharedComponents();
builder.AddSharedMudServices();
builder.Services
    .AddCascadingAuthenticationState()
    .AddSingleton<IAppShell>(new AppShell("Landeza", "", "", typeof(NavBar)))
    .AddSingleton<IAppFeatures>(new AppFeatures(HasGroups: true, HasDataExport: false));

var host = builder.Build();
// Awaited after Build and before RunAsync, so it finishes before the app starts running.
await host.SetDefaultState(descriptor);
await host.RunAsync();

namespace Landeza.Client
{
    record AppShell(string BrandName, string LogoLightUrl, string LogoDarkUrl, Type NavBarComponentType) : IAppShell;

    record AppFeatures(bool HasGroups, bool HasDataExport) : IAppFeatures;
}
