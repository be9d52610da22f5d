/*
 * Registers the shared UI services on a WebAssembly host builder. Each method returns the
 * builder's IServiceCollection, so host setup can keep chaining registrations. AddSharedComponents
 * adds notifications, head element support and scoped dialog, transcription and LLM extraction
 * services. AddSharedMudServices configures MudBlazor's snackbars and layout breakpoints, then
 * registers LandezaMudLocalizer as the scoped MudLocalizer.
 */
using Append.Blazor.Notifications;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;
using Landeza.Client.SharedComponents.Extension;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Services;
using Toolbelt.Blazor.Extensions.DependencyInjection;

namespace Landeza.Client.SharedComponents.Extension;

public static class ComponentsExtensions
{

    public static IServiceCollection AddSharedComponents(this WebAssemblyHostBuilder builder)
    {
        return builder.Services
            .AddNotifications()
            .AddScoped<ILandezaDialogService, LandezaDialogService>()
            .AddScoped<ITranscriptionService, TranscriptionService>()
            .AddScoped<ILlmExtractionService, LlmExtractionService>()
            .AddHeadElementHelper();
    }

    public static IServiceCollection AddSharedMudServices(this WebAssemblyHostBuilder builder)
    {
        return builder.Services.AddMudServices(config =>
        {
            config.SnackbarConfiguration.PositionClass = Defaults.Classes.Position.BottomRight;

            // Identical snackbars are not stacked, at most five show at once, and each stays
            // visible for 5000 ms, which is five seconds.
            config.SnackbarConfiguration.PreventDuplicates = true;
            config.SnackbarConfiguration.ShowCloseIcon = true;
            config.SnackbarConfiguration.MaxDisplayedSnackbars = 5;
            config.SnackbarConfiguration.VisibleStateDuration = 5000;
            config.SnackbarConfiguration.SnackbarVariant = Variant.Text;

            // Each value is the lowest width in pixels where that breakpoint begins, so a 1000 px
            // wide window falls in Md (960 up to 1280).
            config.ResizeOptions.BreakpointDefinitions = new Dictionary<Breakpoint, int>
            {
                { Breakpoint.Xxl, 2560 },
                { Breakpoint.Xl, 1920 },
                { Breakpoint.Lg, 1280 },
                { Breakpoint.Md, 960 },
                { Breakpoint.Sm, 600 },
                { Breakpoint.Xs, 0 } // 到 600 以下
            };
        }).AddScoped<MudLocalizer, LandezaMudLocalizer>();
    }
}
