using Microsoft.Extensions.Localization;
using Landeza.Client.SharedComponents.Resources;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Shared.Resources;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Marker wrapper for an IStringLocalizer for a specific component types
/// </summary>
public sealed class AppStringLocalizer
{
    /// <summary>
    /// Several can be registered. CoalescingStringLocalizer consults all of them before the shared
    /// resources.
    /// </summary>
    public AppStringLocalizer(IStringLocalizer localizer)
    {
        Localizer = localizer;
    }

    public IStringLocalizer Localizer { get; }
}
