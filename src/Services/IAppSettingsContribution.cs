using System;

namespace Landeza.Client.SharedComponents.Services;

/// <summary>
/// Lets an app inject an extra component into the settings content pane.
/// </summary>
public interface IAppSettingsContribution
{
    /// <summary>
    /// Component to render; entries are placed by ascending Order.
    /// </summary>
    Type ComponentType { get; }
    int Order { get; }
}
