using System;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Lets a wrapping app add a tab to the settings navigation.
/// </summary>
public interface IAppSettingsTab
{
    string Label { get; }
    string IconCss { get; }
    /// <summary>
    /// Position among tabs, lower values first.
    /// </summary>
    int Order { get; }

    /// <summary>
    /// Stable URL key (eg. "account").
    /// </summary>
    string RouteKey { get; }
    Type ComponentType { get; }
}
